/*
 * Contract for measuring how large text renders in a given font.
 */
using NGraphics;

namespace DorvaLin.Core.Drawing.Interface
{
    public interface INGraphicsMeasuringCanvas
    {
        Size MeasureTextSize(string text, Font font);
    }
}
