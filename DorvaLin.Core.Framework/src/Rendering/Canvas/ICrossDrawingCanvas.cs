using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.Framework.Rendering.Canvas
{
    /// <summary>
    /// Drawing surface; text sizes for layout come from ICrossMeasuringCanvas.
    /// </summary>
    public interface ICrossDrawingCanvas
    {

        CrossSize Size { get; }


        // Shapes

        void DrawLine(CrossPoint from, CrossPoint to, CrossPen pen);

        /// <summary>
        /// Draws a single one-pixel line between two points. No anti-aliasing is applied.
        /// That is why this method is slightly faster then <code>DrawLine</code>.
        /// Mind that the pen does not contain a width, because the line is always one pixel.
        /// </summary>
        /// <param name="from">the start point of the line.</param>
        /// <param name="to">the end pint of the line.</param>
        /// <param name="color">the color of the line.</param>
        void DrawHairline(CrossPoint from, CrossPoint to, Color color);


        /// <summary>
        /// cornerRadius defaults to 0, which draws square corners.
        /// </summary>
        void DrawRectangle(CrossRect frame, CrossPen pen, CrossBrush brush, double cornerRadius = 0);

        void DrawPath(CrossPath path, CrossPen pen, CrossBrush brush);


        // Text

        void DrawText(
            string text,
            CrossRect frame,
            CrossFont font,
            Color color,
            CrossTextHorizontalAlignment horizontalAlignment = CrossTextHorizontalAlignment.Left,
            CrossTextVerticalAlignment verticalAlignment = CrossTextVerticalAlignment.Top,
            CrossTextOptions options = CrossTextOptions.None
        );


        // Images

        /// <summary>
        /// Draws an image within the given frame.
        /// </summary>
        /// <param name="image">the image to draw.</param>
        /// <param name="frame">the frame to draw the image in.</param>
        /// <param name="scaling">determines how to the scale the image to fit into the target frame (AspectFit if left out)</param>
        void DrawImage(ICrossImage image, CrossRect frame, CrossImageScaling scaling = CrossImageScaling.AspectFit, float opacity = 1);


        /// <summary>
        /// Draws an image at the given location while keeping the original size of the image.
        /// </summary>
        /// <param name="image">the image to draw.</param>
        /// <param name="location">the point of the content's upper left corner on the canvas.</param>
        void DrawImage(ICrossImage image, CrossPoint location, float opacity = 1);


        /// <summary>
        /// Offsets later drawing and returns an ICrossCanvasState for that change. Example: after
        /// Translate with offset (10, 20), drawing at (0, 0) lands at (10, 20) on the surface.
        /// </summary>
        ICrossCanvasState Translate(CrossPoint offset);

    }
}
