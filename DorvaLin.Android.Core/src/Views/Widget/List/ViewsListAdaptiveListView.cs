/*
 * Binds each row of a views list to a ViewsListItemViewModel. It reuses the two-row item layout
 * but shows only the caption, the icon and an overlay icon. CreateBindingsForItem binds these
 * through one binding set. It then hides the secondary text line directly, so each row shows a
 * single line.
 */
using Android.Content;
using Cirrious.MvvmCross.Binding.BindingContext;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.List;

namespace DorvaLin.Android.Core.Views.Widget.List
{
    [Register("dorvaLin.android.core.views.widget.list.ViewsListAdaptiveListView")]
    public sealed class ViewsListAdaptiveListView : AdaptiveListView<ViewsListItemViewModel>
    {
        /// <summary>
        /// This is the shared two-row layout; the second text line is hidden in code, not in a
        /// separate layout.
        /// </summary>
        public override int ItemTemplateId { get; set; } = Resource.Layout.Widget_ListItem_TwoRows;

        public ViewsListAdaptiveListView (Context context) : base(context)
        {
        }

        public ViewsListAdaptiveListView(Context context, IAttributeSet attrs) : base (context, attrs)
        {
        }

        public ViewsListAdaptiveListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        /// <summary>
        /// The bindings are applied first. After that the secondary text view is hidden, and no
        /// binding refers to it.
        /// </summary>
        protected override void CreateBindingsForItem(BindingOwnerListViewItem view, ViewsListItemViewModel viewModel)
        {
            var caption = view.FindViewById<TextView>(Resource.Id.itemMainText);
            var icon = view.FindViewById<ImageView>(Resource.Id.itemIcon);
            var overlayIcon = view.FindViewById<ImageView>(Resource.Id.itemOverlayIcon);

            var set = view.CreateBindingSet<BindingOwnerListViewItem, ViewsListItemViewModel>();

            set.Bind(caption).For(v => v.Text).To(d => d.Caption).OneWay();

            // Unlike the overlay icon, the main icon has no visibility binding, so it stays
            // visible even when Icon is empty.
            set.Bind(icon).For("CrossImage").To(vm => vm.Icon).OneWay();

            set.Bind(overlayIcon).For("DrawableName").To(vm => vm.OverlayIcon).OneWay();
            // The overlay's visibility follows the OverlayIcon string through the
            // "VisibilityString" converter.
            set.Bind(overlayIcon).For(v => v.Visibility).To(vm => vm.OverlayIcon).WithConversion("VisibilityString").OneWay();

            set.Apply();

            var secondaryText = view.FindViewById<TextView>(Resource.Id.itemSecondaryText);
            // Gone removes the line from the layout, so the row takes up the height of one line,
            // not two.
            secondaryText.Visibility = global::Android.Views.ViewStates.Gone;
        }
    }
}
