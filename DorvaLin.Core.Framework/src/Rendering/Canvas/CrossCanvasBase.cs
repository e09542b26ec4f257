/*
 * Geometry helpers for platform-independent canvases: one places a point on a circle, and the
 * others work out where, and how much of, an image to draw into a frame for AspectFit or
 * AspectFill scaling. CalculateImageSourceAndTargetFrames returns both a destination rectangle and
 * a source region of the image, cropping the image for AspectFill. CalculateImageTargetFrame
 * returns only a destination rectangle and leaves the image whole. Both pick their scale factor as
 * the min or max of the width and height ratios between frame and image.
 */
using System;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;

namespace DorvaLin.Core.Framework.Rendering.Canvas
{
    /// <summary>
    /// Basisklasse für alle plattformunabhängigen Canvas-Implementierungen
    /// die verschiedene Helper-Methoden zur Verfügung stellt.
    /// </summary>
    public class CrossCanvasBase
    {
        /// <summary>
        /// Returns the cartesian coordinate of a point on a circle. The angle is specified in radians.
        /// </summary>
        protected internal static CrossPoint GetPointOnCircle(CrossPoint center, double radius, double angle)
        {
            // With center (10, 10), radius 5 and angle 0 the result is (15, 10); at π/2 it is (10,
            // 15), since Y follows the sine.
            return new CrossPoint(center.X + radius*Math.Cos(angle), center.Y + radius*Math.Sin(angle));
        }

        /// <summary>
        /// Blendet Teile von dem <paramref name="imageSize"/> aus, damit die Auflösung exakt dem <paramref name="frame"/> entspricht.
        /// </summary>
        protected internal static void CalculateImageSourceAndTargetFrames(CrossRect frame, CrossSize imageSize,
            CrossImageScaling scaling, out CrossRect scaledTargetFrame, out CrossRect scaledImageFrame)
        {
            // These defaults, the whole frame and the whole image, are what the caller gets for an
            // empty size or for a scaling other than AspectFit and AspectFill.
            scaledTargetFrame = frame;
            scaledImageFrame = new CrossRect(new CrossPoint(0, 0), imageSize);

            // Coordinates with infinity would mean wrong image base size
            if (frame.Size.IsEmpty || imageSize.IsEmpty)
            {
                return;
            }

            switch (scaling)
            {
                case CrossImageScaling.AspectFit:
                    {
                        CalculateAspectFitImageSourceAndTargetFrames(frame, imageSize, out scaledTargetFrame,
                            out scaledImageFrame);
                        break;
                    }
                case CrossImageScaling.AspectFill:
                    {
                        CalculateAspectFillImageSourceAndTargetFrames(frame, imageSize, out scaledTargetFrame,
                            out scaledImageFrame);
                        break;
                    }
            }
        }

        private static void CalculateAspectFitImageSourceAndTargetFrames(CrossRect frame, CrossSize imageSize,
            out CrossRect scaledTargetFrame, out CrossRect scaledImageFrame)
        {
            // Example: a 200x100 frame and a 400x400 image give ratios 0.5 and 0.25. The smaller,
            // 0.25, shrinks the image to 100x100 centered in the frame, so the whole image shows
            // with empty bands left and right.
            double scaleFactor = CalculateSourceTargetRatio(frame, imageSize, Math.Min);

            CrossSize sizeOfAspectFittedImage = new CrossSize(imageSize.Width*scaleFactor,
                imageSize.Height*scaleFactor);

            scaledTargetFrame = frame.Center.RectFromCenter(sizeOfAspectFittedImage);
            scaledImageFrame = new CrossRect(new CrossPoint(0, 0), imageSize);
        }

        private static void CalculateAspectFillImageSourceAndTargetFrames(CrossRect frame, CrossSize imageSize,
            out CrossRect scaledTargetFrame, out CrossRect scaledImageFrame)
        {
            double scaleFactor = CalculateSourceTargetRatio(frame, imageSize, Math.Max);

            // Same example with the larger ratio 0.5: the frame divided by 0.5 is 400x200, so the
            // source becomes a 400x200 region centered in the image, and that crop fills the whole
            // 200x100 frame.
            CrossSize sizeOfBlownOutImageArea = new CrossSize(frame.Width/scaleFactor, frame.Height/scaleFactor);

            scaledTargetFrame = frame;
            scaledImageFrame =
                new CrossRect(new CrossPoint(0, 0), imageSize).Center.RectFromCenter(sizeOfBlownOutImageArea);
        }

        private static double CalculateSourceTargetRatio(CrossRect frame, CrossSize imageSize,
            Func<double, double, double> ratioCalcFunc)
        {
            // The empty-size check in CalculateImageSourceAndTargetFrames runs before these
            // divisions by the image's width and height.
            var scaleFactorOfWidth = frame.Width/imageSize.Width;
            var scaleFactorOfHeight = frame.Height/imageSize.Height;

            return ratioCalcFunc.Invoke(scaleFactorOfWidth, scaleFactorOfHeight);
        }

        /// <summary>
        /// Passt den Bildersatz soweit an, dass dieser in den <paramref name="frame" /> passt ohne dass zusätzliche skaliert werden muss.
        /// </summary>
        protected internal static CrossRect CalculateImageTargetFrame(CrossRect frame, CrossSize imageSize,
            CrossImageScaling scaling)
        {
            // Coordinates with infinity would mean wrong image base size
            if (frame.Size.IsEmpty || imageSize.IsEmpty)
            {
                return frame;
            }

            switch (scaling)
            {
                case CrossImageScaling.AspectFit:
                    {
                        return CalculateImageTargetFrame(frame, imageSize, Math.Min);
                    }
                case CrossImageScaling.AspectFill:
                    {
                        // For AspectFill the returned rectangle can be larger than the frame: a
                        // 200x100 frame with a 400x400 image scales by 0.5 to 200x200 centered on
                        // the frame, extending 50 above and below it.
                        return CalculateImageTargetFrame(frame, imageSize, Math.Max);
                    }
            }

            // Reached for any scaling other than AspectFit and AspectFill, which leaves the frame
            // as it is.
            return frame;
        }

        private static CrossRect CalculateImageTargetFrame(CrossRect frame, CrossSize imageSize,
            Func<double, double, double> ratioCalcFunc)
        {
            double scaleFactor = CalculateTargetFactor(frame, imageSize, ratioCalcFunc);

            CrossSize sizeOfAspectFittedImage = new CrossSize(imageSize.Width*scaleFactor,
                imageSize.Height*scaleFactor);

            return frame.Center.RectFromCenter(sizeOfAspectFittedImage);
        }

        private static double CalculateTargetFactor(CrossRect frame, CrossSize imageSize,
            Func<double, double, double> ratioCalcFunc)
        {
            var scaleFactorOfWidth = frame.Width/imageSize.Width;
            var scaleFactorOfHeight = frame.Height/imageSize.Height;

            return ratioCalcFunc.Invoke(scaleFactorOfWidth, scaleFactorOfHeight);
        }
    }
}
