/*
 * Holds the two integer end points of a segment and derives from them its Euclidean length, its
 * midpoint, the infinite Line through both points, a drawing in red by default and a text form.
 */
using System;
using OpenCvSharp;

public class Segment
{
    public Point Point1 { get; set; }
    public Point Point2 { get; set; }

    public Segment(Point point1, Point point2)
    {
        Point1 = point1;
        Point2 = point2;
    }

    public double Length()
    {
        return Math.Sqrt(Math.Pow(Point2.X - Point1.X, 2) + Math.Pow(Point2.Y - Point1.Y, 2));
    }

    public void Draw(Mat imageRgb, Scalar? color = null, int thickness = 2)
    {
        var c = color ?? Scalar.Red;
        Cv2.Line(imageRgb, Point1, Point2, c, thickness);
    }

    public Line GetLine()
    {
        return new Line(Point1, Point2);
    }

    public Point GetCentre()
    {
        // Integer division truncates, so (1,1) and (2,4) give the centre (1,2).
        return new Point((Point1.X + Point2.X)/2, (Point1.Y + Point2.Y)/2);
    }

    public override string ToString()
    {
        return $"(x={Point1.X}; y={Point1.Y}) - (x={Point2.X}; y={Point2.Y})";
    }
}
