/*
 * xUnit checks of the image helpers: letterbox padding and its inverse, shortest-edge resizing,
 * pasting a model mask into a box, colour overlay, drawing, contour formatting and writing float
 * masks. Images are built in memory, mostly plain white, so expectations are counts of nonzero
 * pixels or single pixel reads. Only the float writer test touches disk, through a temp file it
 * deletes.
 */
using System;
using System.IO;
using OpenCvSharp;
using Xunit;

// Jobs 7 à 13 de ../shared/jobs.md : préparer les images, revenir aux masques, dessiner et décrire
public class ImagesTests
{
    /// <summary>
    /// Takes width then height, while the Mat constructor wants rows first.
    /// </summary>
    static Mat Blanc(int largeur, int hauteur, MatType type) => new Mat(hauteur, largeur, type, Scalar.All(255));

    [Fact]
    public void PadPuisUnpad_RetrouveLeMasque()
    {
        // A 100x50 image fitted into 64x64 becomes 64x32 with padY 16, so row 15 is fill and row
        // 16 the first image row.
        var (imgPad, padX, padY) = OnnxOpenCvEigen.Pad(Blanc(100, 50, MatType.CV_8UC3), new Size(64, 64), Scalar.All(0));
        Assert.Equal((0.0, 16.0), (padX, padY));
        Assert.Equal(new Size(64, 64), imgPad.Size());
        Assert.Equal(new Vec3b(0, 0, 0), imgPad.At<Vec3b>(15, 32));
        Assert.Equal(new Vec3b(255, 255, 255), imgPad.At<Vec3b>(16, 32));

        var (maskPad, _, _) = OnnxOpenCvEigen.Pad(Blanc(100, 50, MatType.CV_8UC1), new Size(64, 64), Scalar.All(0), 1);
        Assert.Equal(64 * 32, Cv2.CountNonZero(maskPad));

        // Unpadding with the same offsets restores the 100x50 single-channel mask with every pixel
        // set, while mismatched offsets such as 32 horizontally throw.
        Mat mask = OnnxOpenCvEigen.Unpad(maskPad, new Size(100, 50), 0, 16, Scalar.All(0));
        Assert.Equal(MatType.CV_8UC1, mask.Type());
        Assert.Equal(100 * 50, Cv2.CountNonZero(mask));

        Assert.Throws<ArgumentException>(() => OnnxOpenCvEigen.Unpad(maskPad, new Size(100, 50), 32, 0, Scalar.All(0)));
        // Asking for the current size returns the very same Mat, and a channel count of 2 is
        // rejected.
        Assert.Same(maskPad, OnnxOpenCvEigen.ResizeBinaryMask(maskPad, new Size(64, 64)));
        Assert.Throws<ArgumentException>(() => OnnxOpenCvEigen.ResizeBinaryMask(maskPad, new Size(10, 10), nombre_canaux: 2));
    }

    [Fact]
    public void ResizeShortestEdge_PetitCoteOuGrandCoteBorne()
    {
        Mat image = Blanc(100, 50, MatType.CV_8UC3);

        // Short side 50 to 100 is a factor 2, giving 200x100. For 800 the factor 16 would make the
        // long side 1600, over 1333, so it is capped there and the short side becomes 666.
        Assert.Equal(new Size(200, 100), OnnxOpenCvEigen.ResizeShortestEdge(image, 100, 1000).Size());
        Assert.Equal(new Size(1333, 666), OnnxOpenCvEigen.ResizeShortestEdge(image, 800, 1333).Size());
    }

    [Fact]
    public void PasteMaskInImage_CollerALaBoiteEtRogner()
    {
        Mat mask28x28 = Blanc(28, 28, MatType.CV_32FC1) / 255.0;

        // The box runs from (10,20) to (39,49) inclusive, 30x30 pixels. The second box starts
        // off-image and keeps only its 20x20 part inside.
        Mat mask = OnnxOpenCvEigen.PasteMaskInImage(mask28x28, new float[] { 10, 20, 39, 49 }, new Size(100, 80));
        Assert.Equal(MatType.CV_8UC1, mask.Type());
        Assert.Equal(30 * 30, Cv2.CountNonZero(mask));
        Assert.Equal(255, mask.At<byte>(20, 10));

        Mat rogne = OnnxOpenCvEigen.PasteMaskInImage(mask28x28, new float[] { -10, -10, 19, 19 }, new Size(100, 80));
        Assert.Equal(20 * 20, Cv2.CountNonZero(rogne));
    }

    [Fact]
    public void OverlayMask_CouleurSurLeMasqueSeulement()
    {
        var image = new Mat(20, 20, MatType.CV_8UC3, Scalar.All(0));
        var mask = new Mat(20, 20, MatType.CV_8UC1, Scalar.All(0));
        mask[new Rect(0, 0, 10, 20)].SetTo(Scalar.All(255));
        Scalar couleur = OnnxOpenCvEigen.GenerateRandomColor();

        // Alpha 1.0 paints the exact colour under the mask and leaves the unmasked half black.
        Mat result = OnnxOpenCvEigen.OverlayMask(image, mask, couleur, 1.0);

        Assert.Equal(new Vec3b((byte)couleur.Val0, (byte)couleur.Val1, (byte)couleur.Val2), result.At<Vec3b>(5, 5));
        Assert.Equal(new Vec3b(0, 0, 0), result.At<Vec3b>(5, 15));
        Assert.Throws<ArgumentException>(() => OnnxOpenCvEigen.OverlayMask(new Mat(), mask, couleur));
        Assert.Throws<ArgumentException>(() => OnnxOpenCvEigen.OverlayMask(image, new Mat(10, 20, MatType.CV_8UC1, Scalar.All(0)), couleur));
    }

    [Fact]
    public void Dessiner()
    {
        var image = new Mat(50, 50, MatType.CV_8UC1, Scalar.All(0));
        var triangle = new[] { new Point(5, 5), new Point(45, 5), new Point(5, 45) };

        // A single point draws nothing. Left open, the edge from (5,45) back to (5,5) is missing,
        // so row 25 of column 5 stays dark until the closed call.
        OnnxOpenCvEigen.DrawVectorPoints(image, new[] { new Point(5, 5) }, Scalar.All(255), true);
        Assert.Equal(0, Cv2.CountNonZero(image));
        OnnxOpenCvEigen.DrawVectorPoints(image, triangle, Scalar.All(255), false);
        Assert.Equal(0, image.At<byte>(25, 5));
        OnnxOpenCvEigen.DrawVectorPoints(image, triangle, Scalar.All(255), true);
        Assert.Equal(255, image.At<byte>(25, 5));

        // The line through (30,0) and (30,1) extends well beyond them to row 40, and the segment
        // covers x 40 to 48 on row 30.
        new Line(new Point(30, 0), new Point(30, 1)).Draw(image, Scalar.All(255), 1);
        new Segment(new Point(40, 30), new Point(48, 30)).Draw(image, Scalar.All(255), 1);
        Assert.Equal(255, image.At<byte>(40, 30));
        Assert.Equal(255, image.At<byte>(30, 44));

        var texte = new Mat(100, 100, MatType.CV_8UC1, Scalar.All(0));
        OnnxOpenCvEigen.PutCenteredText(texte, "OK", new Rect(0, 0, 100, 50));
        Moments m = Cv2.Moments(texte, true);
        Assert.InRange(m.M10 / m.M00, 47, 53); // centré
        Assert.Equal(Cv2.CountNonZero(texte), Cv2.CountNonZero(texte[new Rect(0, 0, 100, 50)])); // dans le rectangle
    }

    [Fact]
    public void ContourToString_PointsOuVide()
    {
        Assert.Equal("c = {(x=1, y=2), (x=3, y=4)}", OnnxOpenCvEigen.ContourToString("c", new[] { new Point(1, 2), new Point(3, 4) }));
        Assert.Equal("c = {}", OnnxOpenCvEigen.ContourToString("c", null));
    }

    [Fact]
    public void ImWriteFloat_EcritEn8BitsLesMasquesFloat()
    {
        string fichier = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
        var mask = new Mat(2, 2, MatType.CV_32FC1, Scalar.All(0));
        mask.Set(0, 1, 1f);

        OnnxOpenCvEigen.ImWriteFloat(fichier, mask);
        using (Mat relu = Cv2.ImRead(fichier, ImreadModes.Grayscale))
            Assert.Equal(new byte[] { 0, 255, 0, 0 }, new[] { relu.At<byte>(0, 0), relu.At<byte>(0, 1), relu.At<byte>(1, 0), relu.At<byte>(1, 1) });
        File.Delete(fichier);

        // An 8-bit input is not written at all, so no file appears.
        OnnxOpenCvEigen.ImWriteFloat(fichier, Blanc(2, 2, MatType.CV_8UC1));
        Assert.False(File.Exists(fichier));
    }
}
