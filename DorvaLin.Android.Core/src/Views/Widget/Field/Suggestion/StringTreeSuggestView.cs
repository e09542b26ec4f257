/*
 * Read-mode view for a string tree suggestion. Each constructor inflates the tree layout into this
 * linear layout. SetBindings later creates a binding context on the given view model and feeds its
 * Items into the nested tree list. SetBindings must run after construction, because the tree list
 * is found inside that inflated layout.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.StringTreeSuggest;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Field.Suggestion
{
    [WidgetViewFor(typeof(StringTreeSuggestViewModel), FormState.Read)]
    public class StringTreeSuggestView : BindingOwnerLinearLayout, IBindingOwnerWidgetView
    {
        public StringTreeSuggestView(Context context) : base(context)
        {
            Init();
        }

        public StringTreeSuggestView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public StringTreeSuggestView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init();
        }

        void Init()
        {
            Inflate(Context, Resource.Layout.Widget_StringTreeSuggest, this);
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // The binding set below resolves its paths against this context's data source, so the
            // context must be assigned before the set is created.
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            
            var treeView = FindViewById<StringTreeSuggestAdaptiveListView>(Resource.Id.TreeView);

            var set = this.CreateBindingSet<StringTreeSuggestView, StringTreeSuggestViewModel>();
            // Items uses the default binding mode, and each item is then rendered through
            // StringTreeSuggestAdaptiveListView's row bindings.
            set.Bind(treeView).For(v => v.ItemsSource).To(vm => vm.Items);
            set.Apply();
        }
    }
}
