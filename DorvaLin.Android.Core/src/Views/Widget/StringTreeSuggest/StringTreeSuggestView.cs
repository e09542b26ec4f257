/*
 * Hosts a string tree suggestion as a read-state widget. Every constructor inflates the same
 * layout into this linear layout. SetBindings then creates a binding context on the widget's view
 * model and feeds the view model's Items into the tree list found in that layout.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.StringTreeSuggest;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.StringTreeSuggest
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
		
		private void Init()
		{
			View.Inflate(Context, Resource.Layout.Widget_StringTreeSuggest, this);
		}
		
		public void SetBindings(WidgetViewModel viewModel)
		{
			BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

			// The inflated layout must contain a StringTreeSuggestAdaptiveListView with the id
			// TreeView; the constructors inflate it through Init before SetBindings can run.
			var treeView = FindViewById<StringTreeSuggestAdaptiveListView>(Resource.Id.TreeView);

			var bindingSet = this.CreateBindingSet<StringTreeSuggestView, StringTreeSuggestViewModel>();

			bindingSet.Bind(treeView)
				.For(v => v.ItemsSource)
				.To(vm => vm.Items);
			
			bindingSet.Apply();
		}
	}
}
