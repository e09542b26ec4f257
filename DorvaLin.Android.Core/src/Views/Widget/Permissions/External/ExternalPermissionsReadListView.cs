/*
 * Binds each row of a read-only list of external permissions to its item view model. Rows are
 * inflated from the ExternalPermissionItem layout. For each row, CreateBindingsForItem binds the
 * caption, the description, the icon and the invitation status icon one-way.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Android.Core.Views.Widget.Parents;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External;
using DorvaLin.Core.Drawing;

namespace DorvaLin.Android.Core.Views.Widget.Permissions.External
{
    [Register("dorvaLin.android.core.views.widget.permissions.external.ExternalPermissionsReadListView")]
    public class ExternalPermissionsReadListView : AdaptiveListView<ExternalPermissionItemViewModel>
    {
        public override int ItemTemplateId { get; set; } = Resource.Layout.Widget_ListItem_ExternalPermissionItem;

        public ExternalPermissionsReadListView(Context context)
            : base(context)
        {
        }

        public ExternalPermissionsReadListView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public ExternalPermissionsReadListView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        protected override void CreateBindingsForItem(BindingOwnerListViewItem listItemView, ExternalPermissionItemViewModel listItemViewModel)
        {
            var mainTextView = listItemView.FindViewById<TextView>(Resource.Id.itemMainText);
            var secondaryTextView = listItemView.FindViewById<TextView>(Resource.Id.itemSecondaryText);
            var iconView = listItemView.FindViewById<ImageView>(Resource.Id.itemIcon);
            var invitationStatusIcon = listItemView.FindViewById<ImageView>(Resource.Id.invitationStateIcon);

            // The second line is made visible before binding because its text is bound here but
            // its visibility is not.
            secondaryTextView.Visibility = ViewStates.Visible;

            // The set is typed on the base row class, so any row view is bound without a type
            // check, unlike the parents list.
            var set = listItemView.CreateBindingSet<BindingOwnerListViewItem, ExternalPermissionItemViewModel>();
            set.Bind(mainTextView).For(view => view.Text).To(vm => vm.Caption).OneWay();
            set.Bind(secondaryTextView).For(view => view.Text).To(vm => vm.Description).OneWay();

            set.Bind(iconView).For("CrossImage").To(vm => vm.Icon).OneWay();
            // The invitation status icon is chosen through the "DrawableName" binding target from
            // InvitationStatusIcon.
            set.Bind(invitationStatusIcon).For("DrawableName").To(vm => vm.InvitationStatusIcon).OneWay();

            set.Apply();
        }
    }
}
