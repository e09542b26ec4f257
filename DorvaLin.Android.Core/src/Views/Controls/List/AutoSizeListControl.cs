/*
 * Shows cross-platform list items as two-row Android rows and exposes the platform-neutral list
 * control contract over the adaptive list view. Its properties map straight onto the underlying
 * view's visibility, item source, divider mode and click command. For each row,
 * CreateBindingsForItem finds the row's views by id and binds them one way to the item, so rows
 * update when the items notify property changes.
 */
using System.Windows.Input;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Android.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.Framework.Common.Controls.List;
using System.Collections.Generic;
using System.Linq;
using Widget = Android.Widget;

namespace DorvaLin.Android.Core.Views.Controls.List
{
    [Register("dorvaLin.android.core.views.controls.list.AutoSizeListControl")]
    public class AutoSizeListControl : AdaptiveListView<ICrossListItem>, ICrossAutoSizeListControl
    {
        /// <summary>
        /// CreateBindingsForItem looks up itemMainText, itemSecondaryText, itemIcon and itemArrow
        /// by id, so this layout must provide all four.
        /// </summary>
        public override int ItemTemplateId => Resource.Layout.Widget_ListItem_TwoRows;

        public bool Visible
        {
            get { return Visibility == ViewStates.Visible; }
            // Uses Gone, not Invisible, so a hidden list also gives up its space in the layout.
            set { Visibility = value ? ViewStates.Visible : ViewStates.Gone; }
        }

        public IEnumerable<ICrossListItem> Items
        {
            // Builds a new list from the source on each read, or returns null when no source is
            // set, so editing the result does not change the view.
            get { return ItemsSource?.ToList(); }
            set
            {
                ItemsSource = value;
            }
        }

        public bool ItemSeparatorsVisible
        {
            // True only for exactly Middle, which draws dividers between rows; a mode that also
            // includes beginning or end dividers reads as false.
            get { return ShowDividers == global::Android.Widget.ShowDividers.Middle; }
            set { ShowDividers = value ? global::Android.Widget.ShowDividers.Middle : global::Android.Widget.ShowDividers.None; }
        }

        public ICommand ItemSelectedCommand
        {
            get { return ItemClick; }
            set { ItemClick = value; }
        }

        public AutoSizeListControl(Context context) : base(context)
        {
        }

        public AutoSizeListControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public AutoSizeListControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected override void CreateBindingsForItem(BindingOwnerListViewItem view, ICrossListItem viewModel)
        {
            var itemMainText = view.FindViewById<global::Android.Widget.TextView>(Resource.Id.itemMainText);
            var itemSecondaryText = view.FindViewById<global::Android.Widget.TextView>(Resource.Id.itemSecondaryText);
            var itemIcon = view.FindViewById<global::Android.Widget.ImageView>(Resource.Id.itemIcon);
            var itemNavigationArrow = view.FindViewById<global::Android.Widget.ImageView>(Resource.Id.itemArrow);

            var bindingSet = view.CreateBindingSet<BindingOwnerListViewItem, ICrossListItem>();
            bindingSet.Bind(itemMainText)
                .For(v => v.Text)
                .To(vm => vm.Caption)
                .OneWay();
            // Text and visibility come from the same Caption value; the visibility goes through
            // the converter registered as VisibilityString.
            bindingSet.Bind(itemMainText)
                .For(v => v.Visibility)
                .To(vm => vm.Caption)
                .WithConversion("VisibilityString")
                .OneWay();
            bindingSet.Bind(itemSecondaryText)
                .For(v => v.Text)
                .To(vm => vm.Description)
                .OneWay();
            bindingSet.Bind(itemSecondaryText)
                .For(v => v.Visibility)
                .To(vm => vm.Description)
                .WithConversion("VisibilityString")
                .OneWay();
            bindingSet.Bind(itemIcon)
                .For("CrossImage")
                .To(vm => vm.Icon)
                .OneWay();
            // Visibility is derived from the same Icon value, through the ImageToVisibility
            // converter.
            bindingSet.Bind(itemIcon)
                .For(v => v.Visibility)
                .To(vm => vm.Icon)
                .WithConversion("ImageToVisibility")
                .OneWay();
            bindingSet.Bind(itemNavigationArrow)
                .For(i => i.Visibility)
                .To(item => item.NavigationArrowVisible)
                .WithConversion("Visibility")
                .OneWay();
            // Bindings described on the set are created only when Apply runs.
            bindingSet.Apply();
        }
    }
}
