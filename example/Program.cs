/*
 * Reads a grayscale mask, takes its longest outer contour and measures length and width three
 * ways: farthest points, fitted ellipse and minimum-area rectangle. It prints the results, then
 * draws the mask, the contour and all six segments on a black colour image saved to the second
 * path. It exits with 1 on a wrong argument count or an unreadable mask, and 0 otherwise.
 */
using System;

// Exemple : mesurer le plus long contour d'un masque, puis le dessiner
// dotnet run --project example -- MASK.png OUT.png
if (args.Length != 2)
{
    Console.Error.WriteLine("Usage : dotnet run --project example -- MASK.png OUT.png");
    return 1;
}

OpenCvSharp.Mat mask = OpenCvSharp.Cv2.ImRead(args[0], OpenCvSharp.ImreadModes.Grayscale);
if (mask.Empty())
{
    Console.Error.WriteLine($"Impossible de lire le masque {args[0]}");
    return 1;
}

// External retrieval keeps only outer boundaries, and ApproxNone keeps every boundary pixel, so
// the measures get the unsimplified outline.
OpenCvSharp.Cv2.FindContours(mask, out OpenCvSharp.Point[][] contours, out _, OpenCvSharp.RetrievalModes.External, OpenCvSharp.ContourApproximationModes.ApproxNone);
// With no contour found, the tests show this returns a single default point rather than failing.
OpenCvSharp.Point[] contour = OnnxOpenCvEigen.GetLongestContour(contours);

var (longueur, largeur) = OnnxOpenCvEigen.GetLongueurLargeur(contour);
var ellipse = OnnxOpenCvEigen.GetLongueurLargeurEllipse(contour, mask.Size());
var rectangle = OnnxOpenCvEigen.GetLongueurLargeurMinAreaRect(contour, mask.Size());

Console.WriteLine($"Points les plus éloignés : longueur {longueur.Length():F1}, largeur {largeur.Length():F1}");
Console.WriteLine($"Ellipse : longueur {ellipse.longueur.Length():F1}, largeur {ellipse.largeur.Length():F1}, couverture {ellipse.coverage:F3}");
Console.WriteLine($"Rectangle : longueur {rectangle.longueur.Length():F1}, largeur {rectangle.largeur.Length():F1}, couverture {rectangle.coverage:F3}");

// The canvas has three channels so the coloured overlay and segments can show on a single-channel
// mask's size.
OpenCvSharp.Mat image = new OpenCvSharp.Mat(mask.Size(), OpenCvSharp.MatType.CV_8UC3, OpenCvSharp.Scalar.All(0));
image = OnnxOpenCvEigen.OverlayMask(image, mask, OnnxOpenCvEigen.GenerateRandomColor());
OnnxOpenCvEigen.DrawVectorPoints(image, contour, OpenCvSharp.Scalar.Yellow, true);
longueur.Draw(image);
largeur.Draw(image, OpenCvSharp.Scalar.Blue);
ellipse.longueur.Draw(image, OpenCvSharp.Scalar.Green);
ellipse.largeur.Draw(image, OpenCvSharp.Scalar.Green);
rectangle.longueur.Draw(image, OpenCvSharp.Scalar.Magenta);
rectangle.largeur.Draw(image, OpenCvSharp.Scalar.Magenta);
OpenCvSharp.Cv2.ImWrite(args[1], image);
Console.WriteLine($"Image écrite : {args[1]}");
return 0;
