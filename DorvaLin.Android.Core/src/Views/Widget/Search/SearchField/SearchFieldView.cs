/*
 * Hosts a SearchBoxControl for a SearchFieldViewModel. The constructor inflates the search field
 * layout into this view and keeps the search box. SetBindings then binds visibility, the search
 * box's widget target and its content description.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Microsoft.Maui.Graphics;
using DorvaLin.Android.Core.Rendering.View;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Controls.Text;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Search.SearchField;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Search.SearchField
{
	[DorvaLin.Core.Framework.Widget.View.WidgetViewFor(typeof(DorvaLin.Core.DSL.ViewModel.Widget.Search.SearchField.SearchFieldViewModel), FormState.Read)]
	public sealed class SearchFieldView : BindingOwnerFrameLayout, IBindingOwnerWidgetView
	{
		private readonly SearchBoxControl _searchBox; 

		public SearchFieldView(Context context) : base(context)
		{
			// With this view as root, the layout's children are attached here and the returned
			// view is this view.
			var view = View.Inflate(Context, Resource.Layout.Widget_Search_SearchField, this);

			_searchBox = view.FindViewById<SearchBoxControl>(Resource.Id.searchBox);
		}

		public void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel)
		{
			// A new context on each call, built around the given view model.
			BindingContext = new MvxBindingContext(viewModel);
			
			var set = this.CreateBindingSet<SearchFieldView, SearchFieldViewModel>();
			set.Bind(this)
				.For(view => view.Visibility)
				.To(vm => vm.Visibility)
				.WithConversion("Visibility")
				.OneWay();

			// Binds the SearchBoxControlWidget target two-way with no source path given.
			set.Bind(_searchBox)
				.For("SearchBoxControlWidget")
				.TwoWay();

			// The content description comes from AccessibilityId through the StringSuffix
			// converter with parameter _value, in the default binding mode.
			set.Bind(_searchBox)
				.For(nameof(ContentDescription))
				.To(vm => vm.AccessibilityId)
				.WithConversion("StringSuffix", "_value");

			set.Apply();
		}
	}
}
