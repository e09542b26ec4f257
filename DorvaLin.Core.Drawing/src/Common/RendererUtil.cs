/*
 * Splits text into lines that fit a width measured on a canvas, and copies a rectangle field by
 * field.
 */
using System.Collections.Generic;
using System.Text;
using NGraphics;
using DorvaLin.Core.Drawing.Interface;

namespace DorvaLin.Core.Drawing.Common
{
    public class RendererUtil
    {
        public List<string> WrapText(INGraphicsCanvas canvas, string text, double space, Font font)
        {
            var lines = new List<string>();
            var localBuilder = new StringBuilder();

            foreach (var c in text)
            {
                var oldValue = localBuilder.ToString();
                string newValue = oldValue + c;
                // Wraps by character, not by word: when the next character would exceed space, the
                // line so far is closed and the character starts a new one; empty text gives an
                // empty list.
                if (canvas.MeasureText(newValue, font).Width > space)
                {
                    lines.Add(oldValue);
                    localBuilder.Clear();
                }

                localBuilder.Append(c);
            }

            if (localBuilder.Length > 0)
            {
                lines.Add(localBuilder.ToString());
            }

            return lines;
        }

        public Rect CreateDeepCopyOfRectangle(Rect originalRectangle)
        {
            return new Rect(originalRectangle.X, originalRectangle.Y, originalRectangle.Width, originalRectangle.Height);
        }
    }
}
