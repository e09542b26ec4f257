using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;

namespace DorvaLin.Core.Framework.Rendering.Canvas
{
    /// <summary>
    /// Measures text without drawing it. Example for the line-limited overload: text that needs 4
    /// lines at maxWidth, measured with maxNumLines 2, returns the height of 2 lines and sets
    /// textIsTruncated to true. The same text with maxNumLines 5 returns the height of 4 lines and
    /// sets it to false. In both cases the width is that of the longest line shown, never more than
    /// maxWidth.
    /// </summary>
    public interface ICrossMeasuringCanvas
    {

        /// <summary>
        /// This overload takes no maxWidth, so no width limit applies.
        /// </summary>
        CrossSize MeasureText(string text, CrossFont font);


        /// <summary>
        /// Measures the size of the text assuming a maximum width.
        ///
        /// This returns a size that is exactly as big as needed to show the whole text.
        /// As a consequence, the returned width might differ from the given maximum width: Either the width is smaller if the text is short,
        /// or it stays at the maximum width with an increased height to show the whole text.
        ///
        /// In either case, the width of the returned size corresponds to the width of the <em>longest line</em> to be shown. The height always
        /// corresponds to the number of needed lines.
        /// </summary>
        /// <param name="text">The text to measure.</param>
        /// <param name="font">The font to use.</param>
        /// <param name="maxWidth">The maximum width.</param>
        CrossSize MeasureText(string text, CrossFont font, double maxWidth);


        /// <summary>
        /// Measures the size of the text assuming a maximum width and a maximum number of lines.
        ///
        /// This returns a size that is exactly as big as needed to show the whole text.
        /// As a consequence, the returned width might differ from the given maximum width: Either the width is smaller if the text is short,
        /// or it stays at the maximum width with an increased height to show the whole text.
        ///
        /// In either case, the width of the returned size corresponds to the width of the <em>longest line</em> to be shown. The height always
        /// corresponds to the number of needed lines as long as this number does not exceed the maximum number of lines specified in the parameters.
        ///
        /// This method is intended to be used in combination with <see cref="CrossTextOptions.TruncateNewTextAtEnd">CrossTextOptions.TruncateNewTextAtEnd</see>
        /// in order to limit the number of lines needed for the text. The maximum number of lines you pass to this method
        /// will be reflected in the bounding rect that you get back from this method.
        /// </summary>
        /// <param name="text">The text to measure.</param>
        /// <param name="font">The font to use.</param>
        /// <param name="maxWidth">The maximum width.</param>
        /// <param name="maxNumLines">The maximum number of lines.</param>
        /// <param name="textIsTruncated">A value indicating whether the text has been truncated due to reaching the maximum number of lines.</param>
        CrossSize MeasureText(string text, CrossFont font, double maxWidth, int maxNumLines, out bool textIsTruncated);

    }
}
