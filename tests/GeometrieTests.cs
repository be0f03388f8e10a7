/*
 * xUnit checks of the Line and Segment types: lines built from two points, from a point and an
 * angle, or from two numbers, then read back as points, angle, slope and intercept, and segments
 * measured.
 */
using System;
using OpenCvSharp;
using Xunit;

// Job 14 de ../shared/jobs.md : géométrie des droites et des segments
public class GeometrieTests
{
    [Fact]
    public void Droites()
    {
        var verticale = new Line(new Point(3, 0), new Point(3, 9));
        Assert.True(verticale.Vertical);
        Assert.Equal(new Point(3, 5), verticale.GetPointFromY(5));
        Assert.Equal(Math.PI / 2, verticale.GetAngle());

        // Through (0,1) and (2,5) the slope is 2 and the intercept 1, so x=3 gives y=7 and y=9
        // gives x=4.
        var pente = new Line(new Point(0, 1), new Point(2, 5));
        Assert.Equal(new Point(3, 7), pente.GetPointFromX(3));
        Assert.Equal(new Point(4, 9), pente.GetPointFromY(9));
        Assert.Equal(Math.Atan(2), pente.GetAngle());

        var angle = new Line(new Point(1, 2), Math.PI / 4);
        Assert.Equal(1, angle.Slope, 9);
        Assert.Equal(1, angle.OriginOrdinate, 9);
        Assert.True(new Line(new Point(7, 2), -Math.PI / 2).Vertical);

        Assert.Equal(new Point(4, 4), new Line(0.5, 2, false).GetPointFromX(4));
    }

    [Fact]
    public void Segments()
    {
        // A 6-8-10 right triangle keeps length, centre and slope exact.
        var segment = new Segment(new Point(0, 0), new Point(6, 8));

        Assert.Equal(10, segment.Length());
        Assert.Equal(new Point(3, 4), segment.GetCentre());
        Assert.Equal(8.0 / 6, segment.GetLine().Slope);
        Assert.Equal("(x=0; y=0) - (x=6; y=8)", segment.ToString());
    }
}
