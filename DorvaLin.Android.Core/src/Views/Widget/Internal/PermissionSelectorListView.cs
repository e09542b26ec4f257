/*
 * Gives the permission selector page a concrete list view type, typed to permission selector item
 * view models, that it can look up from its layout; all behaviour comes from BindableListView.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.PermissionSelector;

namespace DorvaLin.Android.Core.Views.Widget.Internal
{
    /// <summary>
    /// This Java name is what lets an XML layout refer to the view.
    /// </summary>
    [Register("dorvaLin.android.core.views.widget.internal.PermissionSelectorListView")]
    public class PermissionSelectorListView : BindableListView<PermissionSelectorItemViewModel>
    {
        // Constructor

        public PermissionSelectorListView(Context context) : base(context)
        {
        }

        /// <summary>
        /// Layout inflation uses the constructors that take an attribute set.
        /// </summary>
        public PermissionSelectorListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public PermissionSelectorListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }
    }
}
