using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Core.Framework.Common.Drawing
{
    /// <summary>
    /// A run of text in one color and font.
    /// </summary>
    public class CrossStyledTextSegment
    {
        public CrossStyledTextSegment(string text, Color color, CrossFont font)
        {
            Text = text ?? string.Empty;
            Color = color;
            Font = font;
        }

        public string Text { get; }

        public Color Color { get; }

        public CrossFont Font { get; }
    }
}
