/*
 * Widget view factory for Android View and Context that also maps a view model to a view type.
 */
using System;
using Android.Content;
using Android.Views;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Android.Core.Views.Widget
{
	public interface IWidgetViewFactory : DorvaLin.Core.Framework.Widget.View.IWidgetViewFactory<View, Context>
	{
		Type GetWidgetViewType(WidgetViewModel viewModel);
	}
}
