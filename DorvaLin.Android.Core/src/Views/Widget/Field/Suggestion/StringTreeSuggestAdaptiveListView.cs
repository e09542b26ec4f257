/*
 * Renders each node of a string tree suggestion as a list row. The base adaptive list inflates the
 * item template for each StringTreeSuggestItemViewModel and then calls CreateBindingsForItem. That
 * method indents the row by the item's level and binds its expand icon, caption and selection
 * control to the item. Single and multi selection share one row layout, which shows either a
 * checkbox or a radio button depending on IsMultiSelect.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.StringTreeSuggest;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Field.Suggestion
{
    [Register("dorvaLin.android.core.views.widget.field.suggestion.StringTreeSuggestAdaptiveListView")]
    public class StringTreeSuggestAdaptiveListView : AdaptiveListView<StringTreeSuggestItemViewModel>
    {
        public StringTreeSuggestAdaptiveListView(Context context) : base(context)
        {
        }

        public StringTreeSuggestAdaptiveListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public StringTreeSuggestAdaptiveListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        /// <summary>
        /// Layout inflated for each row; it must contain the Checkbox, RadioButton, Caption,
        /// OpenCloseIcon and OpenCloseIconPlaceholder ids looked up below, because their results
        /// are used without null checks.
        /// </summary>
        public override int ItemTemplateId { get; set; } = Resource.Layout.Widget_StringTreeSuggest_Item;

        protected override void CreateBindingsForItem(BindingOwnerListViewItem itemView, StringTreeSuggestItemViewModel itemViewModel)
        {
            var checkBox = itemView.FindViewById<CheckBox>(Resource.Id.Checkbox);
            var radioButton = itemView.FindViewById<RadioButton>(Resource.Id.RadioButton);
            var caption = itemView.FindViewById<TextView>(Resource.Id.Caption);
            var openClose = itemView.FindViewById<ImageView>(Resource.Id.OpenCloseIcon);
            var placeholder = itemView.FindViewById<View>(Resource.Id.OpenCloseIconPlaceholder);
            var levelPadding = Context.Resources.GetDimensionPixelSize(Resource.Dimension.StringTreeSuggestPerLevelIndent);

            // Left padding grows linearly with depth: with a per-level indent of 24 px, a level 2
            // item is padded 48 px and a level 0 item gets none.
            itemView.SetPadding(itemViewModel.Level * levelPadding, 0, 0, 0);
            // Clearing focusability keeps the checkbox and radio button from holding focus inside
            // the row; selection is driven by their Click bindings instead.
            checkBox.Focusable = false;
            checkBox.FocusableInTouchMode = false;
            radioButton.Focusable = false;
            radioButton.FocusableInTouchMode = false;

            var it = itemView.CreateBindingSet<BindingOwnerListViewItem, StringTreeSuggestItemViewModel>();

            it.Bind(openClose).For("DrawableName").To(vm => vm.OpenCloseIcon).OneWay();
            // The icon and its placeholder take opposite visibility from the same IsOpenable
            // value, so exactly one of them is visible in that slot.
            it.Bind(openClose).For(v => v.Visibility).To(vm => vm.IsOpenable).WithConversion("Visibility", null).OneWay();
            it.Bind(placeholder).For(v => v.Visibility).To(vm => vm.IsOpenable).WithConversion("InvertedVisibility", null).OneWay();
            it.Bind(openClose).For("Click").To(vm => vm.OnOpenCommand).OneWay();

            it.Bind(caption).For(l => l.Text).To(vm => vm.Caption).OneWay();
            // Caption, checkbox and radio button all fire OnSelectedCommand, so tapping the text
            // selects just as tapping the control does. Checked is one-way, so the shown state
            // changes only when IsSelected updates.
            it.Bind(caption).For("Click").To(vm => vm.OnSelectedCommand);

            // The checkbox uses Visibility and the radio button uses InvertedVisibility on the
            // same IsMultiSelect value, so only the checkbox shows when it is true and only the
            // radio button when it is false.
            it.Bind(checkBox).For(v => v.Visibility).To(vm => vm.IsMultiSelect).WithConversion("Visibility", null).OneWay();
            it.Bind(checkBox).For(l => l.Checked).To(vm => vm.IsSelected).OneWay();
            it.Bind(checkBox).For("Click").To(vm => vm.OnSelectedCommand);

            it.Bind(radioButton).For(v => v.Visibility).To(vm => vm.IsMultiSelect).WithConversion("InvertedVisibility", null).OneWay();
            it.Bind(radioButton).For(l => l.Checked).To(vm => vm.IsSelected).OneWay();
            it.Bind(radioButton).For("Click").To(vm => vm.OnSelectedCommand);

            it.Bind(caption).For(l => l.Text).To(vm => vm.Caption).OneWay();
            it.Bind(caption).For(l => l.Enabled).To(vm => vm.IsSelectable).OneWay();
            it.Bind(checkBox).For(l => l.Enabled).To(vm => vm.IsSelectable).OneWay();
            it.Bind(radioButton).For(l => l.Enabled).To(vm => vm.IsSelectable).OneWay();

            // Hidden rows are hidden through this converter, so the item stays in ItemsSource
            // while the row is not shown.
            it.Bind(itemView).For(v => v.Visibility).To(vm => vm.Visibility).WithConversion("Visibility", null).OneWay();

            // Nothing is bound until Apply runs, so every Bind call above must come before it.
            it.Apply();
        }
    }
}
