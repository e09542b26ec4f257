/*
 * Provides the list that PermissionOwnersListByRightView finds in its layout, showing
 * PermissionsItemViewModel entries with the permissions list item layout by default. Its per-item
 * binding matches PermissionsAdaptiveListView step for step. The CreateBindingsForItem override
 * collects every binding through the static helpers into one typed set and applies it once. Item
 * views of any other type than PermissionItemView are left unbound. All item bindings are one-way,
 * so no view change is written back to the item.
 */
using DorvaLin.Android.Core.Views.Bindable;
using Android.Content;
using Android.Runtime;
using Android.Util;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Widget.List;

namespace DorvaLin.Android.Core.Views.Widget.Permissions
{
    /// <summary>
    /// XML layouts, including the one inflated by PermissionOwnersListByRightView, refer to this
    /// view by the registered Java name.
    /// </summary>
    [Register("dorvaLin.android.core.views.widget.permissions.PermissionsEditAdaptiveListView")]
    public class PermissionsEditAdaptiveListView : AdaptiveListView<PermissionsItemViewModel>
    {
        /// <summary>
        /// The item layout defaults to the permissions list item; a caller may set another.
        /// </summary>
        public override int ItemTemplateId { get; set; } = Resource.Layout.Widget_ListItem_Permissions;

        public PermissionsEditAdaptiveListView(Context context) : base(context)
        {
        }

        /// <summary>
        /// This constructor and the three-argument one serve inflation from XML with attributes.
        /// </summary>
        public PermissionsEditAdaptiveListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public PermissionsEditAdaptiveListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected override void CreateBindingsForItem(BindingOwnerListViewItem view, PermissionsItemViewModel viewModel)
        {
            // Only a PermissionItemView exposes the child views bound below, so other views return
            // early with nothing bound.
            if (!(view is PermissionItemView permisionItemView)) return;

            // Creating the set on the item view binds against the item's own binding context.
            var set = view.CreateBindingSet<BindingOwnerListViewItem, PermissionsItemViewModel>();

            BindAvailabilityIndicator(permisionItemView, set);
            BindMainText(permisionItemView, set);
            BindSecondaryText(permisionItemView, set);
            BindArrow(permisionItemView, set);
            BindImage(permisionItemView, set);
            BindActionItems(permisionItemView, set);
            BindConflictList(permisionItemView, set);
            // IsOpened drives the view's open state one way.
            set.Bind(permisionItemView).For(v => v.IsOpen).To(vm => vm.IsOpened).OneWay();
            // A tap on the whole item runs OnTapCommand.
            set.Bind(permisionItemView).For("Click").To(vm => vm.OnTapCommand).OneWay();

            // Bindings collected by the helpers only start working once Apply is called here.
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
            // An item's Description supplies the secondary text and, through VisibilityString,
            // whether that line is shown.
            set.Bind(secondaryTextView).For(v => v.Visibility).To(item => item.Description).WithConversion("VisibilityString").OneWay();
        }

        private static void BindArrow(PermissionItemView permisionItemView, MvxFluentBindingDescriptionSet<BindingOwnerListViewItem, PermissionsItemViewModel> set)
        {
            var arrowIcon = permisionItemView.ArrowIcon;
            set.Bind(arrowIcon).For("DrawableName").To(vm => vm.ArrowIcon).OneWay();
            // HasArrow decides the arrow's visibility through the Visibility converter, while
            // ArrowIcon names the drawable.
            set.Bind(arrowIcon).For(v => v.Visibility).WithConversion("Visibility").To(vm => vm.HasArrow).OneWay();
        }

        private static void BindImage(PermissionItemView permisionItemView, MvxFluentBindingDescriptionSet<BindingOwnerListViewItem, PermissionsItemViewModel> set)
        {
            var imageView = permisionItemView.Icon;
            // "CrossImage" is a custom binding target that takes the item's Icon.
            set.Bind(imageView).For("CrossImage").To(vm => vm.Icon).OneWay();
        }

        private static void BindActionItems(PermissionItemView permisionItemView, MvxFluentBindingDescriptionSet<BindingOwnerListViewItem, PermissionsItemViewModel> set)
        {
            set.Bind(permisionItemView).For(v => v.LeftActionItems).To(vm => vm.LeftActionItems).OneWay();
            // Left and right action items are separate collections, both set on the item view
            // itself.
            set.Bind(permisionItemView).For(v => v.RightActionItems).To(vm => vm.RightActionItems).OneWay();
        }

        private static void BindConflictList(PermissionItemView permisionItemView, MvxFluentBindingDescriptionSet<BindingOwnerListViewItem, PermissionsItemViewModel> set)
        {
            var conflictListCaption = permisionItemView.ConflictListCaption;
            var conflictList = permisionItemView.ConflictList;
            set.Bind(conflictListCaption).For(v => v.Text).To(item => item.ConflictingAppointmentsCaption).OneWay();
            set.Bind(conflictList).For(v => v.ItemsSource).To(vm => vm.ConflictingItems).OneWay();
            // A click on a conflicting entry is handed to the item's ItemSelected command.
            set.Bind(conflictList).For(v => v.ItemClick).To(vm => vm.ItemSelected).OneWay();
            // Whether conflicts are shown is a property of the item view, bound apart from the
            // list contents.
            set.Bind(permisionItemView).For(v => v.HasConflictsToDisplay).To(vm => vm.HasConflictsToDisplay).OneWay();
        }
    }
}
