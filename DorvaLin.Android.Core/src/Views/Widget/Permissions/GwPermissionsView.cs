/*
 * Vertical layout registered as the view for the permissions widget; beyond the base layout it
 * only declares IInlinedChildOwnerWidgetView.
 */
using Android.Content;
using DorvaLin.Android.Core.Views.Widget.Layout;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Permissions {
	[WidgetViewFor(typeof(GwPermissionsViewModel))]
	public sealed class GwPermissionsView : VerticalLayoutView, IInlinedChildOwnerWidgetView {
		public GwPermissionsView(Context context) : base(context) {}
	}
}
