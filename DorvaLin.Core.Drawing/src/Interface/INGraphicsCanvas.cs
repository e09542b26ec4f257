/*
 * NGraphics canvas with framed text drawing. Alignment defaults to left and top, and options
 * default to NoClip.
 */
using NGraphics;
using DorvaLin.Core.Framework.Common.Drawing;

namespace DorvaLin.Core.Drawing.Interface
{
	public interface INGraphicsCanvas : ICanvas
	{
		void DrawText(string text, Rect frame, CrossFont font, Color nGraphicsColor, CrossTextHorizontalAlignment horizontalAlignment = CrossTextHorizontalAlignment.Left, CrossTextVerticalAlignment verticalAlignment = CrossTextVerticalAlignment.Top, CrossTextOptions textOptions = CrossTextOptions.NoClip);
	}
}
