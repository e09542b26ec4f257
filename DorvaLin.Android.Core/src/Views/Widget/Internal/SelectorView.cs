/*
 * Shows a list of choices, with an optional checkbox below it, for a SelectorViewModel.
 * SetBindings first creates an Android binding context over the view model and hands that same
 * context to the list's adapter. It then binds the list's items, click command and selection, and
 * the checkbox's label, state and visibility. The nested SelectorListView turns the view model's
 * selected item into a checked row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Internal
{
    [Register("dorvaLin.android.core.views.widget.internal.SelectorView")]
    [WidgetViewFor(typeof(SelectorViewModel))]
    [InflateWidgetView]
    public class SelectorView : LinearLayout, IBindingOwnerWidgetView, IScrollableWidgetView
    {
        public static readonly int LayoutId = Resource.Layout.Widget_Internal_Selector;

        /// <summary>
        /// The cast throws InvalidCastException if the view's Context is not an Activity.
        /// </summary>
        public LayoutInflater LayoutInflater => ((Activity)Context).LayoutInflater;
        public IMvxBindingContext BindingContext { get; set; }

        public SelectorView(Context context) : base(context)
        {
        }

        public SelectorView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public SelectorView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // The context is created first so that the adapter built below receives it.
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            // Both lookups expect the selector layout's children to be present in this view
            // already.
            var selectorList = FindViewById<SelectorListView>(Resource.Id.selectorList);
            selectorList.Adapter = new SelectorItemAdapter(Context, BindingContext);
            var checkBox = FindViewById<CheckBox>(Resource.Id.checkBox);
            setBindings(selectorList, checkBox);
        }

        private void setBindings(SelectorListView selectorList, CheckBox checkBox)
        {
            var set = this.CreateBindingSet<SelectorView, SelectorViewModel>();
            set.Bind(selectorList).For(list => list.ItemsSource).To(vm => vm.Choices).OneWay();
            set.Bind(selectorList).For(list => list.ItemClickCommand).To(vm => vm.ItemSelectedCommand).OneWay();
            // SelectedItem flows only from the view model to the list. A user's choice reaches the
            // view model through ItemSelectedCommand instead.
            set.Bind(selectorList).For(list => list.SelectedItem).To(vm => vm.SelectedItem).OneWay();
            set.Bind(checkBox).For(cb => cb.Text).To(vm => vm.CheckboxLabel).OneWay();
            // TwoWay writes the user's toggling back to CheckboxChecked.
            set.Bind(checkBox).For(cb => cb.Checked).To(vm => vm.CheckboxChecked).TwoWay();
            set.Bind(checkBox).For(cb => cb.Visibility).To(vm => vm.CheckboxVisible).WithConversion("Visibility").OneWay();
            set.Apply();
        }

        [Register("dorvaLin.android.core.views.widget.internal.SelectorListView")]
        public class SelectorListView : BindableListView
        {
            public SelectorListView(Context context) : base(context)
            {
            }

            public SelectorListView(Context context, IAttributeSet attrs) : base(context, attrs)
            {
            }

            public SelectorListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
            {
            }

            /// <summary>
            /// The value is kept even when it cannot be applied to the list yet.
            /// </summary>
            private ISelectorItem _selectedItem;

            /// <summary>
            /// The selected item (highlighted in the list)
            /// </summary>
            public ISelectorItem SelectedItem
            {
                get => _selectedItem;
                set
                {
                    _selectedItem = value;
                    // With no adapter, the value is only stored. A null value also only clears the
                    // field and leaves the list's checked state as it is.
                    if (Adapter == null || _selectedItem == null)
                    {
                        return;
                    }
                    // The items are copied into a list so that IndexOf can find the row by
                    // equality. For example, with items [A, B, C], selecting B gives position 1,
                    // and row 1 is checked.
                    List<object> list = new List<object>(Adapter.ItemsSource.Cast<object>());
                    var position = list.IndexOf(_selectedItem);
                    SetItemChecked(position, true);
                }
            }
        }
    }
}
