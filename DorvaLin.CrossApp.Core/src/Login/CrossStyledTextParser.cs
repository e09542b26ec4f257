using System.Collections.Generic;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Drawing;

namespace DorvaLin.CrossApp.Core.Login
{
    /// <summary>
    /// Turns a text of the app's strings into styled text for the login pages: parts between "**"
    /// are emphasized (regular weight, link colour), the rest is plain (light weight, text colour).
    /// </summary>
    internal static class CrossStyledTextParser
    {
        private const string EMPHASIS_MARK = "**";

        public static CrossStyledText Parse(string text)
        {
            var segments = new List<CrossStyledTextSegment>();
            var parts = (text ?? string.Empty).Split(new[] { EMPHASIS_MARK }, System.StringSplitOptions.None);
            for (var index = 0; index < parts.Length; index++)
            {
                if (parts[index].Length == 0)
                {
                    continue;
                }

                // Every odd part stands between two marks.
                var emphasized = index % 2 == 1;
                segments.Add(new CrossStyledTextSegment(parts[index],
                    emphasized ? Colors.AppControlLinkTextColor : Colors.AppControlTextColor,
                    CrossFont.Create(CrossFontSize.Normal, emphasized ? CrossFontStyle.Regular : CrossFontStyle.Light)));
            }

            return new CrossStyledText(segments);
        }
    }
}
