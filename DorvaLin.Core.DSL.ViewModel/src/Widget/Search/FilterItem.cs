/*
 * Immutable selector entry holding an id, a display name and an icon, with a color that is the
 * same for every item.
 */
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Search
{
	public sealed class FilterItem : ISelectorItem
	{
		public string Id { get; }
		public string Name { get; }
		public ICrossImage Icon { get; }
		public Color Color { get; }

		public FilterItem(string id, string name, ICrossImage icon)
		{
			Name = name;
			Icon = icon;
			Id = id;

			// Color is not a constructor parameter, so every item gets the value with all four
			// components zero.
			Color = new Color(0, 0, 0, 0);
		}
	}
}
