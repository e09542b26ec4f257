/*
 * Wraps a web app context item as a dynamic state item whose interop object is the context item
 * while it is valid.
 */
namespace DorvaLin.Core.Framework.WebApp.State.Items
{
	using System;
	using Context.Items;
	using Interop;

	public sealed class WebAppContextItemStateItem : WebAppDynamicStateItemBase, IWebAppInteropObjectFromProperty
	{
		readonly IWebAppContextItem _webAppContextItem;
		
		/// <summary>
		/// Once the item is no longer valid, this yields null; Invalidated is relayed as Changed so
		/// that consumers re-read it.
		/// </summary>
		object IWebAppInteropObjectFromProperty.InteropObject => _webAppContextItem.Valid ? _webAppContextItem : null;

		public WebAppContextItemStateItem(IWebAppContextItem webAppContextItem)
		{
			_webAppContextItem = webAppContextItem;
		}

		protected override void RegisterListener()
		{
			_webAppContextItem.Invalidated += OnInvalidated;
		}

		protected override void UnregisterListener()
		{
			_webAppContextItem.Invalidated -= OnInvalidated;
		}

		void OnInvalidated(object sender, EventArgs eventArgs)
		{
			NotifyChange();
		}
	}
}
