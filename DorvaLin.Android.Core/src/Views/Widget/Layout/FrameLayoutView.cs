/*
 * Frame layout that stacks the child widget views it is given, using the shared standard spacing
 * helper, and takes no bindings of its own.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Widget;
using DorvaLin.Android.Core.Views.Controls;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Layout;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Layout {
	[WidgetViewFor(typeof(FrameLayoutViewModel), FormState.View)]
	public class FrameLayoutView : FrameLayout, IChildOwnerWidgetView, IScrollableWidgetView {
		public FrameLayoutView(Context context) : base(context) {
		}

		public void SetChildren(IEnumerable<ICrossWidgetView<global::Android.Views.View>> children) {
			// The extension helper places the children, so spacing stays the same as in other
			// layouts that use it.
			this.SetChildrenWithStandardSpace(children);
		}
	}
}
