/*
 * Immutable title, icon and color for a tab, all fixed by the constructor.
 */
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.Framework.Layout
{
	public class TabCaption
	{
		public string Title { get; }

		public ICrossImage Icon { get; }

		public Color Color { get; }

		public TabCaption(string title, ICrossImage icon, Color color)
		{
			Title = title;
			Icon = icon;
			Color = color;
		}
	}
}
