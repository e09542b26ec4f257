using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Common.Drawing
{
    /// <summary>
    /// A text made of segments, each with its own color and font.
    /// </summary>
    public class CrossStyledText
    {
        public CrossStyledText(IReadOnlyList<CrossStyledTextSegment> segments)
        {
            Segments = segments ?? new CrossStyledTextSegment[0];
        }

        public IReadOnlyList<CrossStyledTextSegment> Segments { get; }
    }
}
