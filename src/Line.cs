/*
 * Represents an infinite straight line in pixel coordinates, either as y = Slope·x +
 * OriginOrdinate or, when Vertical is set, as x = OriginOrdinate with Slope left unused. A line is
 * built from two points or from a point and an angle, can be sampled at a given x or y as an
 * integer OpenCV point, and can be drawn across a whole image.
 */
using System;
using OpenCvSharp;

public class Line
{
    public double Slope { get; set; } // Nearly zero if horizontal
    public double OriginOrdinate { get; set; } // X-coordinate if vertical, Y-coordinate otherwise
    public bool Vertical { get; set; }

    public Line(double slope, double originOrdinate, bool vertical)
    {
        Slope = slope;
        OriginOrdinate = originOrdinate;
        Vertical = vertical;
    }

    public Line(Point point1, Point point2)
    {
        if (point1.X == point2.X)
        {
            Vertical = true;
            OriginOrdinate = point1.X;
        }
        else
        {
            Vertical = false;
            // Multiplying by 1.0 makes the division floating-point; for (0,0) and (4,2) this gives
            // Slope 0.5 and then OriginOrdinate 0.
            Slope = (point2.Y - point1.Y) * 1.0 / (point2.X - point1.X);
            OriginOrdinate = point1.Y - Slope * point1.X;
        }
    }

    public Point GetPointFromX(double x)
    {
        if (Vertical)
        {
            // Every point of a vertical line has the same x, so the point at y = 0 is returned
            // whatever x is asked for.
            return new Point((int)OriginOrdinate,0);
        }

        // The int casts truncate toward zero, so fractional coordinates are cut rather than
        // rounded.
        return new Point((int)x, (int)(Slope * x + OriginOrdinate));
    }

    public Point GetPointFromY(double y)
    {
        if (Vertical)
        {
            return new Point((int)OriginOrdinate, (int)y);
        }

        return new Point((int)((y - OriginOrdinate) / Slope), (int)y);
    }

    public void Draw(Mat imageRgb, Scalar? color = null, int thickness = 2)
    {
        var c = color ?? Scalar.Blue;

        if (Vertical)
        {
            Cv2.Line(imageRgb, new Point((int)OriginOrdinate, 0), new Point((int)OriginOrdinate, imageRgb.Rows), c,
                thickness);
        }
        else
        {
            // Samples the line at the left edge (x = 0) and the right edge (x = Cols) so the
            // stroke spans the image width.
            Cv2.Line(imageRgb, GetPointFromX(0), GetPointFromX(imageRgb.Cols), c,
                thickness);
        }
    }

    public Line(Point point, double angle)
    {
        // The tangent has no finite value at ±π/2, so angles within 1e-6 of either are stored as
        // vertical.
        if (Math.Abs(angle - Math.PI / 2) < 1e-6 || Math.Abs(angle + Math.PI / 2) < 1e-6)
        {
            Vertical = true;
            OriginOrdinate = point.X;
        }
        else
        {
            Vertical = false;
            Slope = Math.Tan(angle);
            OriginOrdinate = point.Y - Slope * point.X;
        }
    }

    public double GetAngle()
    {
        // Vertical lines report π/2; any other line gets an angle from Atan, which lies between
        // -π/2 and π/2.
        if (Vertical) return Math.PI / 2;
    
        return Math.Atan(Slope);
    }
}
