/*
 * Abstract base for search widget views that holds the search box, list, message label and host
 * activity, which subclasses fill in and bind. The constructor casts the context to XActivityBase,
 * so building the view with any other context throws an InvalidCastException.
 */
using Android.Content;
using Android.Widget;
using DorvaLin.Android.Core.Activity;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Android.Core.Views.Widget.List;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Android.Core.Views.Widget.SmartSearch {
	public abstract class SmartSearchViewBase : BindingOwnerLinearLayout, IBindingOwnerWidgetView, IScrollableWidgetView {
		protected SearchEditText SearchBox;
		protected SelectableMassDataListView ListView;
		protected TextView MessageLabel;
		protected XActivityBase XActivityContext;

		public abstract void SetBindings(WidgetViewModel viewModel);

		protected SmartSearchViewBase(Context context) : base(context) {
			XActivityContext = (XActivityBase) base.Context;
		}
	}
}
