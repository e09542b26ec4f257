/*
 * An adaptive list of internal-permission items that inflates each row from the permissions
 * list-item layout and binds the row to an expandable item view model. CreateBindingsForItem
 * builds one binding set per row and passes it through a series of static helpers. These cover the
 * free/busy indicator, main and secondary text, arrow, invitation status, image, action items and
 * conflict list. It then adds the open state and tap command and applies everything in a single
 * Apply call. All bindings are OneWay, so rows follow later view-model changes.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Items;

namespace DorvaLin.Android.Core.Views.Widget.Permissions.Internal.Lists
{
    [Register("dorvaLin.android.core.views.widget.permissions.internal.lists.InternalPermissionAdaptiveListView")]
    public class InternalPermissionAdaptiveListView :
        AdaptiveListView<IInternalPermissionExpandableItemViewModel>
    {
        /// <summary>
        /// Settable default row layout, and the rows built from it are expected to be
        /// PermissionItemView instances.
        /// </summary>
        public override int ItemTemplateId { get; set; } = Resource.Layout.Widget_ListItem_Permissions;

        public InternalPermissionAdaptiveListView(Context context)
            : base(context)
        {
        }

        public InternalPermissionAdaptiveListView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public InternalPermissionAdaptiveListView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        /// <summary>
        /// A row that is not a PermissionItemView returns before any binding set is created, so it
        /// stays unbound and shows only what its layout gives it.
        /// </summary>
        protected override void CreateBindingsForItem(
            BindingOwnerListViewItem view,
            IInternalPermissionExpandableItemViewModel viewModel)
        {
            if (!(view is PermissionItemView permisionItemView))
            {
                return;
            }

            // The set is typed on BindingOwnerListViewItem, but individual Bind calls target
            // sub-views of the row. The helpers only add binding descriptions, and nothing takes
            // effect until Apply runs.
            var set = view.CreateBindingSet<BindingOwnerListViewItem, IInternalPermissionExpandableItemViewModel>();

            BindAvailabilityIndicator(permisionItemView, set);
            BindMainText(permisionItemView, set);
            BindSecondaryText(permisionItemView, set);
            BindArrow(permisionItemView, set);
            BindInvitationStatus(permisionItemView, set);
            BindImage(permisionItemView, set);
            BindActionItems(permisionItemView, set);
            BindConflictList(permisionItemView, set);

            // IsOpen follows IsOpened, and the tap is bound to OnTapCommand through the Click
            // event name.
            set.Bind(permisionItemView)
                .For(v => v.IsOpen)
                .To(vm => vm.IsOpened)
                .OneWay();

            set.Bind(permisionItemView)
                .For(nameof(permisionItemView.Click))
                .To(vm => vm.OnTapCommand)
                .OneWay();

            set.Apply();
        }

        private static void BindAvailabilityIndicator(
            PermissionItemView permisionItemView,
            MvxFluentBindingDescriptionSet<BindingOwnerListViewItem, IInternalPermissionExpandableItemViewModel> set)
        {
            var indicator = permisionItemView.FreeBusyIndicator;

            // The free/busy indicator's State mirrors the item's FreeBusyState.
            set.Bind(indicator)
                .For(v => v.State)
                .To(item => item.FreeBusyState)
                .OneWay();
        }

        private static void BindMainText(
            PermissionItemView permisionItemView,
            MvxFluentBindingDescriptionSet<BindingOwnerListViewItem, IInternalPermissionExpandableItemViewModel> set)
        {
            var textView = permisionItemView.MainTextView;

            set.Bind(textView)
                .For(v => v.Text)
                .To(item => item.Caption)
                .OneWay();
        }

        private static void BindSecondaryText(
            PermissionItemView permisionItemView,
            MvxFluentBindingDescriptionSet<BindingOwnerListViewItem, IInternalPermissionExpandableItemViewModel> set)
        {
            var textView = permisionItemView.SecondaryTextView;

            // Description feeds two bindings. The text shows it, and the "VisibilityString"
            // converter derives the text view's visibility from the same string.
            set.Bind(textView)
                .For(v => v.Text)
                .To(item => item.Description)
                .OneWay();
            set.Bind(textView)
                .For(v => v.Visibility)
                .To(item => item.Description)
                .WithConversion("VisibilityString")
                .OneWay();
        }

        private static void BindArrow(
            PermissionItemView permisionItemView,
            MvxFluentBindingDescriptionSet<BindingOwnerListViewItem, IInternalPermissionExpandableItemViewModel> set)
        {
            var imageView = permisionItemView.ArrowIcon;

            // "DrawableName" is a named custom target that takes the arrow's drawable from
            // ArrowIcon. The arrow's visibility is converted separately from the boolean HasArrow.
            set.Bind(imageView)
                .For("DrawableName")
                .To(vm => vm.ArrowIcon)
                .OneWay();

            set.Bind(imageView)
                .For(v => v.Visibility)
                .WithConversion("Visibility")
                .To(vm => vm.HasArrow)
                .OneWay();
        }

        private static void BindImage(
            PermissionItemView permisionItemView,
            MvxFluentBindingDescriptionSet<BindingOwnerListViewItem, IInternalPermissionExpandableItemViewModel> set)
        {
            var imageView = permisionItemView.Icon;

            // The icon image is bound through the named "CrossImage" target rather than a typed
            // property.
            set.Bind(imageView)
                .For("CrossImage")
                .To(vm => vm.Icon)
                .OneWay();
        }

        private static void BindInvitationStatus(
            PermissionItemView permisionItemView,
            MvxFluentBindingDescriptionSet<BindingOwnerListViewItem, IInternalPermissionExpandableItemViewModel> set)
        {
            // This binding targets the row itself, not a sub-view, so PermissionItemView decides
            // how the status icon is shown.
            set.Bind(permisionItemView)
                .For(view => view.InvitationStatusIcon)
                .To(vm => vm.InvitationStatusIcon)
                .OneWay();
        }

        private static void BindActionItems(
            PermissionItemView permisionItemView,
            MvxFluentBindingDescriptionSet<BindingOwnerListViewItem, IInternalPermissionExpandableItemViewModel> set)
        {
            // Left and right action items are passed to the row as two separate collections.
            set.Bind(permisionItemView)
                .For(v => v.LeftActionItems)
                .To(vm => vm.LeftActionItems)
                .OneWay();

            set.Bind(permisionItemView)
                .For(v => v.RightActionItems)
                .To(vm => vm.RightActionItems)
                .OneWay();
        }

        private static void BindConflictList(
            PermissionItemView permisionItemView,
            MvxFluentBindingDescriptionSet<BindingOwnerListViewItem, IInternalPermissionExpandableItemViewModel> set)
        {
            // The conflict section binds its caption text, the list items, the item-click command
            // and a HasConflictsToDisplay flag on the row. These come from four separate
            // view-model properties.
            var caption = permisionItemView.ConflictListCaption;
            var conflictList = permisionItemView.ConflictList;

            set.Bind(caption)
                .For(v => v.Text)
                .To(item => item.ConflictingItemsCaption)
                .OneWay();

            set.Bind(conflictList)
                .For(v => v.ItemsSource)
                .To(vm => vm.ConflictingItems)
                .OneWay();

            set.Bind(conflictList)
                .For(v => v.ItemClick)
                .To(vm => vm.ConflictingItemSelectedCommand)
                .OneWay();

            set.Bind(permisionItemView)
                .For(v => v.HasConflictsToDisplay)
                .To(vm => vm.HasConflictingItems)
                .OneWay();
        }
    }
}
