/*
 * Shows a list of PermissionsItemViewModel entries, each drawn with the permissions list item
 * layout by default. CreateBindingsForItem overrides the base list's per-item hook. It gathers
 * bindings from the private Bind helpers into one typed set, adds the open state and tap command,
 * and applies the set once. An item view that is not a PermissionItemView gets no bindings at all.
 * Every helper adds one-way bindings only.
 */
using DorvaLin.Android.Core.Views.Bindable;
using Android.Content;
using Android.Runtime;
using Android.Util;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using DorvaLin.Android.Core.Views.Widget.List;
using Cirrious.MvvmCross.Binding.BindingContext;

namespace DorvaLin.Android.Core.Views.Widget.Permissions
{
    /// <summary>
    /// The registered Java name lets XML layouts declare this view by that name.
    /// </summary>
    [Register("dorvaLin.android.core.views.widget.permissions.PermissionsAdaptiveListView")]
    public class PermissionsAdaptiveListView : AdaptiveListView<PermissionsItemViewModel>
    {
        /// <summary>
        /// The permissions item layout is the default, but the setter lets it be replaced.
        /// </summary>
        public override int ItemTemplateId { get; set; } = Resource.Layout.Widget_ListItem_Permissions;

        public PermissionsAdaptiveListView(Context context) : base(context)
        {
        }

        /// <summary>
        /// This constructor and the next take attributes, as used when the view is inflated from
        /// XML.
        /// </summary>
        public PermissionsAdaptiveListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public PermissionsAdaptiveListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected override void CreateBindingsForItem(BindingOwnerListViewItem view, PermissionsItemViewModel viewModel)
        {
            // The pattern match both filters and casts; any other item view type leaves the method
            // before a binding set is made.
            if (!(view is PermissionItemView permisionItemView)) return;

            // The set is created on the item view, so it binds against that view's binding
            // context.
            var set = view.CreateBindingSet<BindingOwnerListViewItem, PermissionsItemViewModel>();

            BindAvailabilityIndicator(permisionItemView, set);
            BindMainText(permisionItemView, set);
            BindSecondaryText(permisionItemView, set);
            BindArrow(permisionItemView, set);
            BindImage(permisionItemView, set);
            BindActionItems(permisionItemView, set);
            BindConflictList(permisionItemView, set);
            // The view's IsOpen follows IsOpened; being one-way, opening or closing the view does
            // not write back.
            set.Bind(permisionItemView).For(v => v.IsOpen).To(vm => vm.IsOpened).OneWay();
            set.Bind(permisionItemView).For("Click").To(vm => vm.OnTapCommand).OneWay();

            // Apply runs once, after all helpers have added their bindings, so all of them take
            // effect together.
            set.Apply();
        }

        private static void BindAvailabilityIndicator(PermissionItemView permisionItemView, MvxFluentBindingDescriptionSet<BindingOwnerListViewItem, PermissionsItemViewModel> set)
        {
            var indicator = permisionItemView.AvailabilityIndicator;
            set.Bind(indicator).For(v => v.State).To(item => item.PermissionAvailabilityState).OneWay();
        }

        private static void BindMainText(PermissionItemView permisionItemView, MvxFluentBindingDescriptionSet<BindingOwnerListViewItem, PermissionsItemViewModel> set)
        {
            var mainTextView = permisionItemView.MainTextView;
            set.Bind(mainTextView).For(v => v.Text).To(item => item.Caption).OneWay();
        }

        private static void BindSecondaryText(PermissionItemView permisionItemView, MvxFluentBindingDescriptionSet<BindingOwnerListViewItem, PermissionsItemViewModel> set)
        {
            var secondaryTextView = permisionItemView.SecondaryTextView;
            set.Bind(secondaryTextView).For(v => v.Text).To(item => item.Description).OneWay();
            // Description feeds both the text and, through the VisibilityString converter, the
            // visibility of the secondary line.
            set.Bind(secondaryTextView).For(v => v.Visibility).To(item => item.Description).WithConversion("VisibilityString").OneWay();
        }

        private static void BindArrow(PermissionItemView permisionItemView, MvxFluentBindingDescriptionSet<BindingOwnerListViewItem, PermissionsItemViewModel> set)
        {
            var arrowIcon = permisionItemView.ArrowIcon;
            set.Bind(arrowIcon).For("DrawableName").To(vm => vm.ArrowIcon).OneWay();
            // The converter is set before the source path here; the fluent chain accepts that
            // order.
            set.Bind(arrowIcon).For(v => v.Visibility).WithConversion("Visibility").To(vm => vm.HasArrow).OneWay();
        }

        private static void BindImage(PermissionItemView permisionItemView, MvxFluentBindingDescriptionSet<BindingOwnerListViewItem, PermissionsItemViewModel> set)
        {
            var imageView = permisionItemView.Icon;
            // The icon is bound through the custom "CrossImage" target rather than a property on
            // the image view.
            set.Bind(imageView).For("CrossImage").To(vm => vm.Icon).OneWay();
        }

        private static void BindActionItems(PermissionItemView permisionItemView, MvxFluentBindingDescriptionSet<BindingOwnerListViewItem, PermissionsItemViewModel> set)
        {
            // Action item collections are bound onto the item view itself, not onto a child view.
            set.Bind(permisionItemView).For(v => v.LeftActionItems).To(vm => vm.LeftActionItems).OneWay();
            set.Bind(permisionItemView).For(v => v.RightActionItems).To(vm => vm.RightActionItems).OneWay();
        }

        private static void BindConflictList(PermissionItemView permisionItemView, MvxFluentBindingDescriptionSet<BindingOwnerListViewItem, PermissionsItemViewModel> set)
        {
            var conflictListCaption = permisionItemView.ConflictListCaption;
            var conflictList = permisionItemView.ConflictList;
            set.Bind(conflictListCaption).For(v => v.Text).To(item => item.ConflictingAppointmentsCaption).OneWay();
            set.Bind(conflictList).For(v => v.ItemsSource).To(vm => vm.ConflictingItems).OneWay();
            // Tapping a conflicting entry goes to the ItemSelected command of the item's view
            // model.
            set.Bind(conflictList).For(v => v.ItemClick).To(vm => vm.ItemSelected).OneWay();
            // HasConflictsToDisplay is set on the whole item view, not on the conflict list child.
            set.Bind(permisionItemView).For(v => v.HasConflictsToDisplay).To(vm => vm.HasConflictsToDisplay).OneWay();
        }
    }
}
