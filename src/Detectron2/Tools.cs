using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class OnnxOpenCvEigen
{
    public static void DrawVectorPoints(OpenCvSharp.Mat image, OpenCvSharp.Point[] contour, OpenCvSharp.Scalar color, bool ferme)
    {
        if (contour == null || contour.Length < 2)
        {
            Console.WriteLine("WARNING : DrawVectorPoints, contour.Length < 2");
            return;
        }
        for (int i = 0; i < contour.Length - 1; i++)
        {
            OpenCvSharp.Cv2.Line(image, contour[i], contour[i + 1], color, thickness: 1);
        }
        // ferme adds the closing edge from the last point back to the first.
        if (ferme)
            OpenCvSharp.Cv2.Line(image, contour[contour.Length - 1], contour[0], color, thickness: 1);
    }

    /// <summary>
    /// mask must be 8-bit single-channel and cover the contour's bounding box. Only pixels exactly
    /// 255 count. A tall box yields one point per row and a wide box one per column. Rows or
    /// columns with no white pixel are skipped. Example: white at x = 10, 11, 12 gives x 11 for
    /// that row.
    /// </summary>
    public static OpenCvSharp.Point[] GetSquelette(OpenCvSharp.Mat mask, OpenCvSharp.Point[] contour)
    {
        OpenCvSharp.Rect bb = OpenCvSharp.Cv2.BoundingRect(contour);

        int x0 = bb.X;
        int y0 = bb.Y;
        // Inclusive bounds, hence the -1.
        int x1 = bb.X + bb.Width - 1;
        int y1 = bb.Y + bb.Height - 1;
        double larg = bb.Width;
        double haut = bb.Height;

        double norm_haut = haut / larg;

        List<OpenCvSharp.Point> squelette = new List<OpenCvSharp.Point>();
        // si haut > 1 , on coupe le masque horizontalement  
        if (norm_haut > 1)
        {
            for (int y = y0; y <= y1; y += 1) // on parcourt toutes les lignes horizontales
            {
                double sumX2 = 0;
                int nbPixelWhite = 0;

                // on calcule le centre de gravité pour chaque ligne
                for (int x = x0; x <= x1; x += 1)
                {
                    if (mask.At<byte>(y, x) == 255)
                    {
                        sumX2 += x;
                        nbPixelWhite++;
                    }
                }
                if (nbPixelWhite > 0)
                    squelette.Add(new OpenCvSharp.Point(sumX2 / nbPixelWhite, y));
            }
        }
        else
        {
            for (int x = x0; x <= x1; x += 1) // on parcourt toutes les colonnes verticales
            {
                double sumY2 = 0;
                int nbPixelWhite = 0;

                // on calcule le centre de gravité pour chaque colonne
                for (int y = y0; y <= y1; y += 1)
                {
                    if (mask.At<byte>(y, x) == 255)
                    {
                        sumY2 += y;
                        nbPixelWhite++;
                    }
                }
                if (nbPixelWhite > 0)
                    squelette.Add(new OpenCvSharp.Point(x, sumY2 / nbPixelWhite));
            }
        }
        return squelette.ToArray();
    }

    public static OpenCvSharp.Point[] GetLineContourIntersections(Line line, OpenCvSharp.Point[] contour)
    {
        List<OpenCvSharp.Point> intersections = new List<OpenCvSharp.Point>();
        for (int i = 0; i < contour.Length; i++)
        {
            OpenCvSharp.Point p1 = contour[i];
            // The modulo joins the last point back to the first, so the contour is treated as
            // closed. A line through a vertex can be reported twice, once by each edge meeting
            // there. An empty contour gives an empty array.
            OpenCvSharp.Point p2 = contour[(i + 1) % contour.Length]; // Pour fermer la boucle

            OpenCvSharp.Point? intersection = GetLineSegmentIntersection(line, p1, p2);

            if (intersection != null)
                intersections.Add(intersection.Value);
        }
        return intersections.ToArray();
    }

    static readonly Random rng = new Random();
    public static OpenCvSharp.Scalar GenerateRandomColor()
    {
        // The upper bound is exclusive, so each channel is 0..255.
        byte r = (byte)rng.Next(0, 256);
        byte g = (byte)rng.Next(0, 256);
        byte b = (byte)rng.Next(0, 256);

        return new OpenCvSharp.Scalar(r, g, b);
    }

    public static OpenCvSharp.Mat OverlayMask(OpenCvSharp.Mat image, OpenCvSharp.Mat mask, OpenCvSharp.Scalar color, double alpha = 0.5)
    {
        if (image.Empty() || mask.Empty())
            throw new ArgumentException("Image ou masque vide");

        if (image.Size() != mask.Size())
            throw new ArgumentException("L'image et le masque doivent avoir la même taille");

        // Créer une image colorée uniforme
        OpenCvSharp.Mat colorLayer = new OpenCvSharp.Mat(image.Size(), OpenCvSharp.MatType.CV_8UC3, color);

        // Convertir le masque en 3 canaux
        OpenCvSharp.Mat mask3Channel = new OpenCvSharp.Mat();
        // mask must be single-channel 8-bit. After BitwiseAnd, 255 pixels keep the colour and 0
        // pixels clear it.
        OpenCvSharp.Cv2.CvtColor(mask, mask3Channel, OpenCvSharp.ColorConversionCodes.GRAY2BGR);

        // Appliquer le masque sur la couleur
        OpenCvSharp.Mat maskedColor = new OpenCvSharp.Mat();
        OpenCvSharp.Cv2.BitwiseAnd(colorLayer, mask3Channel, maskedColor);

        // Transparence
        OpenCvSharp.Mat result = new OpenCvSharp.Mat();
        // The result is image + alpha*maskedColor, saturated at 255; the image itself is not
        // dimmed. Example: pixel 200, color 255, alpha 0.5 gives 255. Where the mask is 0, the
        // pixel is unchanged. image must be CV_8UC3 to match colorLayer.
        OpenCvSharp.Cv2.AddWeighted(image, 1.0, maskedColor, alpha, 0.0, result);

        return result;
    }

    private static OpenCvSharp.Point? GetLineSegmentIntersection(Line line, OpenCvSharp.Point p1, OpenCvSharp.Point p2)
    {
        // For a vertical line, OriginOrdinate is used as its x coordinate.
        if (line.Vertical)
        {
            // Cas particulier, droite verticale
            if (p1.X == p2.X)
            {
                if (p1.X == line.OriginOrdinate && (Math.Max(p1.Y, p2.Y) >= Math.Min(p1.Y, p2.Y)))
                {
                    return new OpenCvSharp.Point((int)(line.OriginOrdinate), (int)(Math.Clamp(line.OriginOrdinate, Math.Min(p1.Y, p2.Y), Math.Max(p1.Y, p2.Y))));
                }
                else return null;
            }
            else
            {
                // p1.X != p2.X here, so the segment's own line is not vertical and GetPointFromX
                // is defined.
                double yIntersect = new Line(p1, p2).GetPointFromX(line.OriginOrdinate).Y;
                if (line.OriginOrdinate >= Math.Min(p1.X, p2.X) && line.OriginOrdinate <= Math.Max(p1.X, p2.X))
                {
                    return new OpenCvSharp.Point((int)(line.OriginOrdinate), (int)(yIntersect));
                }
            }
            return null;
        }
        else // On est obligé de vérifier d'abord le cas vertical ou non parce sinon on ne peut pas calculer la pente
        {
            // A vertical segment must be handled before the slope below is computed, because p2.X
            // - p1.X would be zero.
            if (p1.X == p2.X)
            {
                double yIntersect = line.GetPointFromX(p1.X).Y;
                if (yIntersect >= Math.Min(p1.Y, p2.Y) && yIntersect <= Math.Max(p1.Y, p2.Y))
                {
                    return new OpenCvSharp.Point(p1.X, (int)(yIntersect));
                }
                return null;
            }

            double segmentSlope = (double)(p2.Y - p1.Y) / (p2.X - p1.X);
            double segmentB = p1.Y - segmentSlope * p1.X;

            // Exact floating equality: slopes that differ only by rounding fall through to the
            // general formula.
            if(line.Slope == segmentSlope)
            {
                // alors ils sont égaux (sinon il n'y a aucun point d'intersection)
                if (line.OriginOrdinate == segmentB)
                {
                    // ils partagent le même origine, donc si je calcule l'équation de la droite
                    // pour un x dans le segment, j'obtiens le point d'origine qui fait partie
                    // des deux côtés de la droite; comme vu qu'il n'y a aucune autre intersection
                    // (il est nécessairement écarté d'après l'orientation des côtés du polygone),
                    // alors on renvoie ce point là. 
                    double AbscisseBorne1 = Math.Min(p1.X, p2.X);
                    double AbscisseBorne2 = Math.Max(p1.X, p2.X);
                    if(AbscisseBorne1 <= line.GetPointFromX(AbscisseBorne1).X && AbscisseBorne2 >= line.GetPointFromX(AbscisseBorne2).X)
                    {
                        return line.GetPointFromX(AbscisseBorne1);
                    }
                }
                return null;
            }

            // This solves slope*x + b = segmentSlope*x + segmentB. Example: line y = x and segment
            // (0,2)-(2,0): segmentSlope -1, segmentB 2, x = 2/2 = 1, y = 1, inside the segment's x
            // range.
            double xIntersect = (segmentB - line.OriginOrdinate) / (line.Slope - segmentSlope);
            double yIntersect2 = line.Slope * xIntersect + line.OriginOrdinate;

            if (xIntersect >= Math.Min(p1.X, p2.X) && xIntersect <= Math.Max(p1.X, p2.X))
            {
                // The int casts truncate toward zero rather than round.
                return new OpenCvSharp.Point((int)(xIntersect), (int)(yIntersect2));
            }
            return null;
        }
    }

    public static OpenCvSharp.Point[] GetLongestContour(OpenCvSharp.Point[][] contours)
    {
        if(contours == null || contours.Length == 0)
        {
            // An empty input returns one default point, not an empty array.
            return new OpenCvSharp.Point[1];
        }
        // ArcLength with closed true includes the closing edge. OrderByDescending is stable, so
        // among equal lengths the first contour wins.
        return contours
            .OrderByDescending(c => OpenCvSharp.Cv2.ArcLength(c, true))
            .First();
    }

    // Calculer centre de contour (p, convexe) pour dessiner une ~ligne médiane avec la méthode des 50% 70% 90%
    public static OpenCvSharp.Point getCentreContour(OpenCvSharp.Point[] contour)
    {
        // Calcul du centroïde (g) de p
        OpenCvSharp.Moments moments = OpenCvSharp.Cv2.Moments(contour);
        // M00 is the contour's area and the divisor here, so the contour must enclose a nonzero
        // area.
        int gX = (int)(moments.M10 / moments.M00);
        int gY = (int)(moments.M01 / moments.M00);
        return new OpenCvSharp.Point(gX, gY);
    }

    public static (OpenCvSharp.Point, OpenCvSharp.Point) GetFarthestPoints(OpenCvSharp.Point[] contour)
    {
        if (contour == null || contour.Length < 2)
            return (default, default); // On retourne (default, default) si pas assez de points

        double maxDistance = 0;
        OpenCvSharp.Point p1 = default, p2 = default;

        for (int i = 0; i < contour.Length; i++)
        {
            for (int j = i + 1; j < contour.Length; j++)
            {
                double distance = Math.Sqrt(Math.Pow(contour[i].X - contour[j].X, 2) + Math.Pow(contour[i].Y - contour[j].Y, 2));
                // A strict comparison keeps the first pair on ties. If all points coincide, both
                // results stay default.
                if (distance > maxDistance)
                {
                    maxDistance = distance;
                    p1 = contour[i];
                    p2 = contour[j];
                }
            }
        }
        return (p1, p2);
    }

    public static (Segment, Segment) GetLongueurLargeur(OpenCvSharp.Point[] contourLePlusLong)
    {
        // Calcul points intérieurs entre p1 et p2
        // Extraction des deux points les plus éloignés
        (OpenCvSharp.Point p1, OpenCvSharp.Point p2) = GetFarthestPoints(contourLePlusLong);

        Segment longueur = new Segment(p1, p2);

        OpenCvSharp.Point centre = getCentreContour(contourLePlusLong);
        // The width is measured along the line through the centroid, perpendicular to the length
        // axis; the quarter turn is added in radians. Fewer than two intersections give default
        // points.
        Line refLong = longueur.GetLine();

        // centerToContourPoints = l'ensemble des points formant les intersections avec le contour de la droite passant par le point dont on veut la largeur, et de
        // pente orthogonale à la pente de la droite passant par le contour en des deux extremitités de l'axe de la longueur maximale
        OpenCvSharp.Point[] centerToContourPoints = GetLineContourIntersections(new Line(centre, refLong.GetAngle() + (Math.PI / 2)), contourLePlusLong);

        // Extraction des deux points les plus éloignés de cet ensemble, qui sont forcément sur le bord du contour (par construction)
        (OpenCvSharp.Point bp1, OpenCvSharp.Point bp2) = GetFarthestPoints(centerToContourPoints);

        Segment largeur = new Segment(bp1, bp2);

        return (longueur, largeur);
    }

    // Fonction pour générer une chaîne de caractères représentant les points du contour
    public static string ContourToString(string nom, OpenCvSharp.Point[] contour)
    {
        // Vérifie si le contour est vide ou null
        if (contour == null || contour.Length == 0)
        {
            return nom + " = {}";
        }

        // Example output: c = {(x=1, y=2), (x=3, y=4)}.
        StringBuilder stw = new StringBuilder();
        stw.Append(nom + " = {");

        // Parcours des points du contour et ajout de chaque point à la chaîne
        for (int i = 0; i < contour.Length; i++)
        {
            stw.Append($"(x={contour[i].X}, y={contour[i].Y})");
            if (i < contour.Length - 1)
            {
                stw.Append(", ");
            }
        }

        stw.Append("}");
        return stw.ToString();
    }

    /// <summary>
    /// FitEllipse needs at least 5 points. Shorter contours return (-1,-1) segments and coverage
    /// -1, which no real result can produce because coverage is otherwise in [0,1].
    /// </summary>
    public static (Segment longueur, Segment largeur, double coverage) GetLongueurLargeurEllipse(OpenCvSharp.Point[] contour, OpenCvSharp.Size imageSize)
    {
        // Vérification pour s'assurer qu'il y a assez de points pour ajuster une ellipse
        if (contour.Length < 5)
            return (new Segment(new OpenCvSharp.Point(-1, -1), new OpenCvSharp.Point(-1, -1)), new Segment(new OpenCvSharp.Point(-1, -1), new OpenCvSharp.Point(-1, -1)), -1);

        // Appliquer l'ajustement d'ellipse pour obtenir les axes et l'angle de l'ellipse
        OpenCvSharp.RotatedRect ellipse = OpenCvSharp.Cv2.FitEllipse(contour);
        OpenCvSharp.Point2f centre = ellipse.Center; // Centre de l'ellipse

        float longueur, largeur;
        double angleRad;

        // Le plus grand axe est la longueur, le plus petit axe est la largeur
        if (ellipse.Size.Width >= ellipse.Size.Height)
        {
            longueur = ellipse.Size.Width; // Longueur de l'axe principal
            largeur = ellipse.Size.Height; // Longueur de l'axe secondaire
            angleRad = ellipse.Angle * Math.PI / 180.0; // Angle en radians
        }
        else
        {
            longueur = ellipse.Size.Height; // Longueur de l'axe principal
            largeur = ellipse.Size.Width; // Longueur de l'axe secondaire
            // RotatedRect.Angle is in degrees and follows the Width axis. When Height is the
            // larger axis, a quarter turn is added so unitMajor points along the major axis.
            angleRad = (ellipse.Angle + 90) * Math.PI / 180.0; // Angle en radians, ajusté pour que l'angle soit dans la bonne orientation
        }

        OpenCvSharp.Point2f unitMajor = new OpenCvSharp.Point2f((float)Math.Cos(angleRad), (float)Math.Sin(angleRad));
        OpenCvSharp.Point2f offsetLongueur = unitMajor * (longueur / 2);
        // unitMajor rotated by +90 degrees gives the minor-axis direction; each offset is a
        // half-axis. Example: centre (50,50), longueur 20, angle 0 gives length endpoints (40,50)
        // and (60,50).
        OpenCvSharp.Point2f offsetLargeur = new OpenCvSharp.Point2f(-unitMajor.Y, unitMajor.X) * (largeur / 2);

        OpenCvSharp.Point pointLongueur1 = new OpenCvSharp.Point((int)Math.Round(centre.X - offsetLongueur.X), (int)Math.Round(centre.Y - offsetLongueur.Y));
        OpenCvSharp.Point pointLongueur2 = new OpenCvSharp.Point((int)Math.Round(centre.X + offsetLongueur.X), (int)Math.Round(centre.Y + offsetLongueur.Y));
        Segment segmentLongueur = new Segment(pointLongueur1, pointLongueur2);

        OpenCvSharp.Point pointLargeur1 = new OpenCvSharp.Point((int)Math.Round(centre.X - offsetLargeur.X), (int)Math.Round(centre.Y - offsetLargeur.Y));
        OpenCvSharp.Point pointLargeur2 = new OpenCvSharp.Point((int)Math.Round(centre.X + offsetLargeur.X), (int)Math.Round(centre.Y + offsetLargeur.Y));
        Segment segmentLargeur = new Segment(pointLargeur1, pointLargeur2);

        // Créer des masques noirs de la même taille que l'image
        OpenCvSharp.Mat maskContour = new OpenCvSharp.Mat(imageSize, OpenCvSharp.MatType.CV_8UC1, OpenCvSharp.Scalar.All(0));
        OpenCvSharp.Mat maskEllipse = new OpenCvSharp.Mat(imageSize, OpenCvSharp.MatType.CV_8UC1, OpenCvSharp.Scalar.All(0));

        // Remplir les masques en blanc dans les zones du contour et de l'ellipse respectivement
        OpenCvSharp.Cv2.FillPoly(maskContour, new OpenCvSharp.Point[][] { contour }, OpenCvSharp.Scalar.All(255));
        OpenCvSharp.Cv2.Ellipse(maskEllipse, ellipse, OpenCvSharp.Scalar.All(255), -1); // Dessiner une ellipse blanche rempli (-1)

        // Calcul de l'intersection
        OpenCvSharp.Mat intersection = new OpenCvSharp.Mat();
        OpenCvSharp.Cv2.BitwiseAnd(maskContour, maskEllipse, intersection);

        // Calcul de l'union
        OpenCvSharp.Mat union = new OpenCvSharp.Mat();
        OpenCvSharp.Cv2.BitwiseOr(maskContour, maskEllipse, union);

        // Comptage des pixels de l'intersection et de l'union
        int surfaceIntersection = OpenCvSharp.Cv2.CountNonZero(intersection);
        int surfaceUnion = OpenCvSharp.Cv2.CountNonZero(union);

        // This is intersection over union of the two filled masks, so it lies in [0,1]. It is 0
        // when both masks are empty. Pixels outside imageSize are not counted.
        double coverage = surfaceUnion == 0 ? 0 : (double)surfaceIntersection / surfaceUnion;

        return (segmentLongueur, segmentLargeur, coverage);
    }

    public static (Segment longueur, Segment largeur, double coverage) GetLongueurLargeurMinAreaRect(OpenCvSharp.Point[] contour, OpenCvSharp.Size imageSize)
    {
        // BoxPoints returns the four corners in order, so seg1..seg4 are consecutive sides.
        OpenCvSharp.Point2f[] rectPoints = OpenCvSharp.Cv2.BoxPoints(OpenCvSharp.Cv2.MinAreaRect(contour));

        OpenCvSharp.Point[] rectPointsInt = Array.ConvertAll(rectPoints, p => (OpenCvSharp.Point)p);

        Segment seg1 = new Segment(rectPointsInt[0], rectPointsInt[1]);
        Segment seg2 = new Segment(rectPointsInt[1], rectPointsInt[2]);
        Segment seg3 = new Segment(rectPointsInt[2], rectPointsInt[3]);
        Segment seg4 = new Segment(rectPointsInt[3], rectPointsInt[0]);

        OpenCvSharp.Point centre1 = seg1.GetCentre();
        OpenCvSharp.Point centre2 = seg2.GetCentre();
        OpenCvSharp.Point centre3 = seg3.GetCentre();
        OpenCvSharp.Point centre4 = seg4.GetCentre();

        // These join the midpoints of opposite sides, giving the rectangle's two central axes. On
        // equal lengths, diagonale2 becomes the length.
        Segment diagonale1 = new Segment(centre1, centre3);
        Segment diagonale2 = new Segment(centre2, centre4);

        Segment longueur, largeur;

        if (diagonale1.Length() > diagonale2.Length())
        {
            longueur = diagonale1;
            largeur = diagonale2;
        }
        else
        {
            largeur = diagonale1;
            longueur = diagonale2;
        }

        // Créer des masques noirs de la même taille que l'image
        OpenCvSharp.Mat maskContour = new OpenCvSharp.Mat(imageSize, OpenCvSharp.MatType.CV_8UC1, OpenCvSharp.Scalar.All(0));

        OpenCvSharp.Mat maskRectangle = new OpenCvSharp.Mat(imageSize, OpenCvSharp.MatType.CV_8UC1, OpenCvSharp.Scalar.All(0));

        // Remplir les masques en blanc dans les zones du contour et du rectangle respectivement
        OpenCvSharp.Cv2.FillPoly(maskContour, new OpenCvSharp.Point[][] { contour }, OpenCvSharp.Scalar.All(255));

        OpenCvSharp.Cv2.FillConvexPoly(maskRectangle, rectPointsInt, OpenCvSharp.Scalar.All(255));

        // Calcul de l'indice de Jaccard
        OpenCvSharp.Mat intersection = new OpenCvSharp.Mat();
        OpenCvSharp.Cv2.BitwiseAnd(maskContour, maskRectangle, intersection);

        OpenCvSharp.Mat union = new OpenCvSharp.Mat();
        OpenCvSharp.Cv2.BitwiseOr(maskContour, maskRectangle, union);

        int surfaceIntersection = OpenCvSharp.Cv2.CountNonZero(intersection);
        int surfaceUnion = OpenCvSharp.Cv2.CountNonZero(union);

        double coverage = surfaceUnion == 0 ? 0 : (double)surfaceIntersection / surfaceUnion;

        return (longueur, largeur, coverage);
    }

    public static (OpenCvSharp.Mat imgPad, double padX, double padY) Pad(OpenCvSharp.Mat im, OpenCvSharp.Size targetSize, OpenCvSharp.Scalar blankColor, int nombreCanaux = 3)
    {
        int targetW = targetSize.Width;
        int targetH = targetSize.Height;
        int origW = im.Width;
        int origH = im.Height;

        // Calcul du facteur d'échelle pour conserver le ratio
        double scale = Math.Min((double)targetW / origW, (double)targetH / origH);
        // The sizes are truncated, so the resized image never exceeds the target. Example: 640x480
        // into 320x320 gives scale 0.5, 320x240, padX 0 and padY 40.
        int resizedW = (int)(origW * scale);
        int resizedH = (int)(origH * scale);

        // Redimensionnement de l’image d’entrée
        OpenCvSharp.Mat resized = new OpenCvSharp.Mat();
        OpenCvSharp.Cv2.Resize(im, resized, new OpenCvSharp.Size(resizedW, resizedH), interpolation: OpenCvSharp.InterpolationFlags.Linear);

        // Création de l’image de fond uni (blankimage) avec la couleur fournie
        OpenCvSharp.Mat blankimage;
        if (nombreCanaux == 3)
            blankimage = new OpenCvSharp.Mat(targetH, targetW, OpenCvSharp.MatType.CV_8UC3, blankColor);
        else blankimage = new OpenCvSharp.Mat(targetH, targetW, OpenCvSharp.MatType.CV_8UC1, new OpenCvSharp.Scalar(blankColor[0]));


        // Calcul du décalage pour centrer l'image redimensionnée
        int padX = (int)Math.Round((double)(targetW - resizedW) / 2);
        int padY = (int)Math.Round((double)(targetH - resizedH) / 2);

        // Coller l’image redimensionnée au centre du fond
        OpenCvSharp.Rect roi = new OpenCvSharp.Rect(padX, padY, resizedW, resizedH);
        // The ROI is a view into blankimage, so the copy fills the background in place. im must be
        // 8-bit with the same channel count as blankimage; if the type differs, CopyTo reallocates
        // the view instead of writing into blankimage.
        resized.CopyTo(new OpenCvSharp.Mat(blankimage, roi), null);

        return (blankimage, padX, padY);
    }

    public static OpenCvSharp.Mat Unpad(OpenCvSharp.Mat img, OpenCvSharp.Size originalShape, int padX, int padY, OpenCvSharp.Scalar blankColor, int nombreCanaux = 1, bool debug = false)
    {
        int H = img.Rows;
        int W = img.Cols;

        // Calcul de la zone à extraire
        int left = padX;
        // The crop removes padX from both left and right, and padY from both top and bottom.
        int right = W - padX;
        int top = padY;
        int bottom = H - padY;

        if (left >= right || top >= bottom)
            throw new ArgumentException("Padding trop important, aucun contenu à extraire.");

        // Extraire la sous-image correspondant à l'image redimensionnée
        OpenCvSharp.Rect roi = new OpenCvSharp.Rect(left, top, right - left, bottom - top);
        OpenCvSharp.Mat croppedMask = new OpenCvSharp.Mat(img, roi);

        OpenCvSharp.Mat imgUnpad = new OpenCvSharp.Mat();
        // When the cropped region already has originalShape, ResizeBinaryMask returns croppedMask
        // itself, and croppedMask is a view that shares img's pixels. The in-place ConvertTo and
        // Threshold below can then write straight into the caller's img.
        if (nombreCanaux == 1)
            imgUnpad = ResizeBinaryMask(croppedMask, originalShape, nombre_canaux: nombreCanaux);
        else
            OpenCvSharp.Cv2.Resize(croppedMask, imgUnpad, originalShape, interpolation: OpenCvSharp.InterpolationFlags.Linear);

       
        // Optionnel : si le masque est encore en float, le binariser pour affichage
        if (nombreCanaux == 1)
        {
            // Conversion en 8 bits si nécessaire et seuillage basé sur 127
            if (imgUnpad.Depth() == OpenCvSharp.MatType.CV_32FC1)
                imgUnpad.ConvertTo(imgUnpad, OpenCvSharp.MatType.CV_8UC1, 255);

            // Binarisation finale pour exposer les contours du masque
            OpenCvSharp.Cv2.Threshold(imgUnpad, imgUnpad, 127, 255, OpenCvSharp.ThresholdTypes.Binary);
        }
        return imgUnpad;
    }

    public static OpenCvSharp.Mat ResizeBinaryMask(OpenCvSharp.Mat input, OpenCvSharp.Size targetSize, double threshold = 0.5, int nombre_canaux = 1)
    {
        // On equal size the same Mat is returned unchanged, with its original depth and no float
        // conversion.
        if (input.Size() == targetSize)
            return input;
        else
        {
            if (nombre_canaux == 1 || nombre_canaux == 3)
            {
                // Conversion vers float [0, 1] si nécessaire
                OpenCvSharp.Mat floatInput = new OpenCvSharp.Mat();
                // Only depth is compared. An 8-bit 0/255 mask becomes 0..1 floats, and
                // interpolated edges fall between 0 and 1.
                if (input.Depth() != OpenCvSharp.MatType.CV_32FC1)
                    input.ConvertTo(floatInput, OpenCvSharp.MatType.CV_32FC1, 1.0 / 255.0);
                else
                    floatInput = input;

                // Redimensionnement avec interpolation linéaire classique
                OpenCvSharp.Mat resized = new OpenCvSharp.Mat();
                OpenCvSharp.Cv2.Resize(floatInput, resized, targetSize, interpolation: OpenCvSharp.InterpolationFlags.Linear);

                return resized;
            }
            else
                throw new ArgumentException("nombre_canaux doit être 1 ou 3");
        }
    }

    public static void ImWriteFloat(string FileName, OpenCvSharp.Mat img)
    {
        OpenCvSharp.Mat img2 = new OpenCvSharp.Mat();
        if (img.Depth() == OpenCvSharp.MatType.CV_32FC1)
        {
            // Values are taken as 0..1; the factor 255 maps 1.0 to 255 and saturates above. Other
            // depths write nothing.
            img.ConvertTo(img2, OpenCvSharp.MatType.CV_8UC1, 255);
            OpenCvSharp.Cv2.ImWrite(FileName, img2);
        }
        else Console.WriteLine("ImWriteFloat : Erreur ! img doit être au format CV_32FC1 !");
    }

    public static void PasteImageClipped(OpenCvSharp.Mat dst, OpenCvSharp.Mat src, int x, int y)
    {
        int w = src.Width;
        int h = src.Height;
        int Dw = dst.Width;
        int Dh = dst.Height;

        // Déterminer la boîte clampée dans l'image cible :
        int startX = Math.Max(x, 0);
        int startY = Math.Max(y, 0);
        int endX = Math.Min(x + w, Dw);
        int endY = Math.Min(y + h, Dh);

        // Example: src width 10 at x = -3 in a dst of width 100 gives startX 0, endX 7,
        // visibleWidth 7 and srcStartX 3.
        int visibleWidth = endX - startX;
        int visibleHeight = endY - startY;

        // Si rien n'est visible, on sort
        if (visibleWidth <= 0 || visibleHeight <= 0) return;

        // Déterminer le début dans src (dans cas où on clamp à 0 par exemple)
        int srcStartX = Math.Max(0, -x);
        int srcStartY = Math.Max(0, -y);

        // Découper le sous-ROI de src et le sous-ROI de dst
        OpenCvSharp.Rect srcROI = new OpenCvSharp.Rect(srcStartX, srcStartY, visibleWidth, visibleHeight);
        OpenCvSharp.Rect dstROI = new OpenCvSharp.Rect(startX, startY, visibleWidth, visibleHeight);

        // Copier morceau par morceau
        OpenCvSharp.Mat srcRegion = src[srcROI];
        OpenCvSharp.Mat dstRegion = dst[dstROI];
        // src and dst must share a type; the copy writes through the dst view into dst.
        srcRegion.CopyTo(dstRegion);
    }

    public static OpenCvSharp.Mat PasteMaskInImage(OpenCvSharp.Mat mask28x28, float[] box, OpenCvSharp.Size imageSize)
    {
        float xmin = box[0];
        float ymin = box[1];
        float xmax = box[2];
        float ymax = box[3];

        // 1) Redimensionner le masque 28x28 à (boxW, boxH)
        //    -> Soit on fait un resize linéaire
        float boxW = Math.Max(xmax - xmin + 1, 1);
        float boxH = Math.Max(ymax - ymin + 1, 1);

        OpenCvSharp.Mat resizedMask = new OpenCvSharp.Mat();
        OpenCvSharp.Cv2.Resize(
            mask28x28,
            resizedMask,
            new OpenCvSharp.Size(boxW, boxH), // (taille de la boîte)
            interpolation: OpenCvSharp.InterpolationFlags.Linear
        );

        // 2) Créer le plan complet
        OpenCvSharp.Mat fullMask = new OpenCvSharp.Mat(imageSize, OpenCvSharp.MatType.CV_32FC1, OpenCvSharp.Scalar.All(0));

        // 3) Coller resizedMask dans fullMask à (xmin, ymin)
        //    Attention à bien gérer les bords : on clamp si besoin.

        int ix = (int)Math.Floor(xmin);
        int iy = (int)Math.Floor(ymin);

        // resizedMask must be CV_32FC1 like fullMask so the copy lands inside fullMask. The paste
        // is clipped, so boxes partly outside the image keep only their visible part.
        PasteImageClipped(fullMask, resizedMask, ix, iy);

        // 4) Appliquer un seuil (> 0.5 => 1)
        OpenCvSharp.Mat binary = new OpenCvSharp.Mat();
        OpenCvSharp.Cv2.Threshold(fullMask, binary, 0.5, 255, OpenCvSharp.ThresholdTypes.Binary);
        binary.ConvertTo(binary, OpenCvSharp.MatType.CV_8UC1);

        return binary;
    }

    public static OpenCvSharp.Mat ResizeShortestEdge(OpenCvSharp.Mat image, int minSize, int maxSize)
    {
        int h = image.Rows;
        int w = image.Cols;

        // Example: h 480, w 640, minSize 800, maxSize 1333 gives scale 1.667 and 1067x800. With h
        // 400, w 1600, the long side 3200 exceeds 1333, so the scale becomes 1333/1600 and the
        // result is 1333x333. Both dimensions must be nonzero.
        double scale = minSize * 1.0 / Math.Min(h, w);
        if (Math.Round(scale * Math.Max(h,w)) > maxSize)
            scale = maxSize * 1.0 / Math.Max(h, w);

        int newW = (int)Math.Round(w * scale);
        int newH = (int)Math.Round(h * scale);

        OpenCvSharp.Mat resized = new OpenCvSharp.Mat();
        OpenCvSharp.Cv2.Resize(image, resized, new OpenCvSharp.Size(newW, newH), interpolation: OpenCvSharp.InterpolationFlags.Lanczos4);

        return resized;
    }

    // Dessiner texte centré
    public static void PutCenteredText(OpenCvSharp.Mat image, string text, OpenCvSharp.Rect rect, OpenCvSharp.HersheyFonts fontFace = OpenCvSharp.HersheyFonts.HersheySimplex, double fontScale = 1.0, OpenCvSharp.Scalar color = default, int thickness = 1)
    {
        // An explicit all-zero Scalar, i.e. black, cannot be told apart from the default, so it is
        // drawn white.
        if (color == default(OpenCvSharp.Scalar)) color = OpenCvSharp.Scalar.White;

        OpenCvSharp.Size textSize = OpenCvSharp.Cv2.GetTextSize(text, fontFace, fontScale, thickness, out int baseline);

        int x = rect.X + (rect.Width - textSize.Width) / 2;
        // PutText places the baseline origin. Example: rect Y 0, height 40, text height 20,
        // baseline 5 gives y = 25.
        int y = rect.Y + (rect.Height + textSize.Height) / 2 - baseline;

        OpenCvSharp.Cv2.PutText(image, text, new OpenCvSharp.Point(x, y), fontFace, fontScale, color, thickness);
    }
}
