/*
 * Groups child state items into one item whose interop object is the child list, and unloads every
 * child when it is unloaded.
 */
namespace DorvaLin.Core.Framework.WebApp.State.Items
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Interop;

	public class WebAppCollectionStateItem : IWebAppStateItem, IWebAppInteropObjectFromProperty
	{
		public IReadOnlyList<IWebAppStateItem> Items { get; }

		object IWebAppInteropObjectFromProperty.InteropObject => Items;

		public WebAppCollectionStateItem(IEnumerable<IWebAppStateItem> items)
		{
			// A null sequence becomes an empty array, and the children are copied once here.
			Items = (items?.ToArray() ?? Array.Empty<IWebAppStateItem>());
		}

		public void Unload()
		{
			foreach (var item in Items)
				item.Unload();
		}
	}
}
