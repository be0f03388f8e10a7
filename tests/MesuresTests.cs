/*
 * xUnit checks of contour measures: length and width from farthest points, a fitted ellipse and a
 * minimum-area rectangle with coverage, choosing the longest contour and its centre, a bar's
 * one-pixel skeleton, and line crossings. Contours are written as flat x,y lists and unpacked into
 * points.
 */
using System;
using System.Linq;
using OpenCvSharp;
using Xunit;

// Jobs 1 à 6 de ../shared/jobs.md : mesurer, choisir et parcourir un contour
public class MesuresTests
{
    /// <summary>
    /// Pairs consecutive integers, so an odd trailing value is ignored.
    /// </summary>
    static Point[] Contour(params int[] xy) =>
        Enumerable.Range(0, xy.Length / 2).Select(i => new Point(xy[2 * i], xy[2 * i + 1])).ToArray();

    /// <summary>
    /// Each diamond spans 200 and 20 across its diagonals. Tilted 45°, these become 100√2 ≈ 141.4
    /// and 20√2 ≈ 28.3.
    /// </summary>
    [Theory]
    [InlineData(new[] { 10, 50, 110, 40, 210, 50, 110, 60 }, 200, 20)] // à plat
    [InlineData(new[] { 50, 10, 60, 110, 50, 210, 40, 110 }, 200, 20)] // debout
    [InlineData(new[] { 20, 20, 80, 60, 120, 120, 60, 80 }, 141.4, 28.3)] // penché
    public void LongueurLargeur_PointsLesPlusEloignes(int[] xy, double longueur, double largeur)
    {
        var contour = Contour(xy);
        var (l, w) = OnnxOpenCvEigen.GetLongueurLargeur(contour);

        Assert.InRange(l.Length(), longueur - 1.5, longueur + 1.5);
        Assert.InRange(w.Length(), largeur - 1.5, largeur + 1.5);
        Assert.InRange(w.GetCentre().DistanceTo(OnnxOpenCvEigen.getCentreContour(contour)), 0, 1.5); // par le centre
    }

    [Fact]
    public void LongueurLargeurEllipse_AxesEtCouverture()
    {
        // Half-axes 60 and 20 give a full length of 120 and width of 40, and 30° is about 0.524
        // rad.
        Point[] contour = Cv2.Ellipse2Poly(new Point(100, 80), new Size(60, 20), 30, 0, 360, 5);

        var (l, w, coverage) = OnnxOpenCvEigen.GetLongueurLargeurEllipse(contour, new Size(200, 160));

        Assert.InRange(l.Length(), 118, 122);
        Assert.InRange(w.Length(), 38, 42);
        Assert.InRange(l.GetLine().GetAngle(), 0.5, 0.55); // 30° le long du grand axe
        Assert.Equal(new Point(100, 80), l.GetCentre());
        Assert.InRange(coverage, 0.95, 1.0);

        // With only four points, both segments come back as (-1,-1) and coverage as -1.
        var (l4, w4, c4) = OnnxOpenCvEigen.GetLongueurLargeurEllipse(Contour(0, 0, 10, 0, 10, 10, 0, 10), new Size(20, 20));
        Assert.Equal("(x=-1; y=-1) - (x=-1; y=-1)", l4.ToString());
        Assert.Equal(l4.ToString(), w4.ToString());
        Assert.Equal(-1, c4);
    }

    [Fact]
    public void LongueurLargeurMinAreaRect_MilieuxDesCotesEtCouverture()
    {
        // Rectangle debout de 40 x 100, plus une encoche qui le laisse couvert aux 9/10
        var contour = Contour(10, 10, 50, 10, 50, 110, 30, 110, 30, 90, 10, 90);

        // The notch removes 400 of 4000 pixels, and the rectangle's centre (30,60) is the length
        // segment's midpoint.
        var (l, w, coverage) = OnnxOpenCvEigen.GetLongueurLargeurMinAreaRect(contour, new Size(80, 130));

        Assert.InRange(l.Length(), 99, 101);
        Assert.InRange(w.Length(), 39, 41);
        Assert.Equal(new Point(30, 60), l.GetCentre());
        Assert.InRange(coverage, 0.88, 0.92);
    }

    [Fact]
    public void ChoisirEtSituerUnContour()
    {
        var petit = Contour(0, 0, 10, 0, 10, 10, 0, 10);
        var grand = Contour(20, 20, 60, 20, 60, 40, 20, 40);

        // Both contours have four points, so the choice is not by point count. An empty list gives
        // one default point.
        Assert.Same(grand, OnnxOpenCvEigen.GetLongestContour(new[] { petit, grand }));
        Assert.Equal(new[] { default(Point) }, OnnxOpenCvEigen.GetLongestContour(new Point[0][]));
        Assert.Equal(new Point(40, 30), OnnxOpenCvEigen.getCentreContour(grand));
        // The rectangle's diagonal corners are farthest apart. A single point gives two default
        // points.
        Assert.Equal((new Point(20, 20), new Point(60, 40)), OnnxOpenCvEigen.GetFarthestPoints(grand));
        Assert.Equal((default(Point), default(Point)), OnnxOpenCvEigen.GetFarthestPoints(Contour(5, 5)));
    }

    [Fact]
    public void Squelette_UnPointParLigneOuParColonne()
    {
        using var mask = new Mat(60, 60, MatType.CV_8UC1, Scalar.All(0));
        mask.Rectangle(new Rect(10, 5, 5, 40), Scalar.All(255), -1); // barre debout
        mask.Rectangle(new Rect(20, 50, 30, 5), Scalar.All(255), -1); // barre couchée

        // Five-pixel bars give one point per row at x=12 when upright, and one per column at y=52
        // when lying.
        var debout = OnnxOpenCvEigen.GetSquelette(mask, Contour(10, 5, 14, 5, 14, 44, 10, 44));
        var couchee = OnnxOpenCvEigen.GetSquelette(mask, Contour(20, 50, 49, 50, 49, 54, 20, 54));

        Assert.Equal(Enumerable.Range(5, 40).Select(y => new Point(12, y)), debout);
        Assert.Equal(Enumerable.Range(20, 30).Select(x => new Point(x, 52)), couchee);
    }

    [Fact]
    public void IntersectionsDroiteContour()
    {
        var losange = Contour(10, 50, 110, 40, 210, 50, 110, 60);
        var carre = Contour(0, 0, 100, 0, 100, 100, 0, 100);

        // Vertices on x=110 appear twice, once per edge meeting there. Points follow edge order:
        // y=40 meets the right edge before the left, and y=x+20 meets the top at x=80 before the
        // left at y=20.
        Assert.Equal(Contour(110, 40, 110, 40, 110, 60, 110, 60), OnnxOpenCvEigen.GetLineContourIntersections(new Line(new Point(110, 0), new Point(110, 5)), losange));
        Assert.Equal(Contour(100, 40, 0, 40), OnnxOpenCvEigen.GetLineContourIntersections(new Line(0, 40, false), carre));
        Assert.Equal(Contour(80, 100, 0, 20), OnnxOpenCvEigen.GetLineContourIntersections(new Line(new Point(0, 20), new Point(80, 100)), carre));
    }
}
