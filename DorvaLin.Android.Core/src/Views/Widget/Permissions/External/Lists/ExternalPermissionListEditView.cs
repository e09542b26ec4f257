/*
 * Lists the sections of an ExternalPermissionListEditViewModel, one
 * ExternalPermissionListEditSectionView per entry in its Sections. SetBindings creates a binding
 * context for the given view model and binds visibility and the item source. The two overrides
 * supply and bind the row views for the base recycler view.
 */
using Android.Content;
using Android.Util;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External.Lists;
using Android.Views;

namespace DorvaLin.Android.Core.Views.Widget.Permissions.External.Lists
{
	[global::DorvaLin.Core.Framework.Widget.View.WidgetViewFor(typeof(ExternalPermissionListEditViewModel), FormState.Read)]
	public class ExternalPermissionListEditView : BindableRecyclerView<ExternalPermissionListEditSectionView>, IBindingOwnerWidgetView
	{
		public IMvxBindingContext BindingContext { get; set; }

		public LayoutInflater LayoutInflater => LayoutInflater.From(Context);

		public ExternalPermissionListEditView(Context context) : base(context)
		{
			Setup();
		}

		public ExternalPermissionListEditView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Setup();
		}

		public ExternalPermissionListEditView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Setup();
		}

		private void Setup()
		{
			// Turns off nested scrolling, so the list does not handle scroll gestures separately
			// from a scrolling parent.
			NestedScrollingEnabled = false;
		}

		public void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel)
		{
			// A new context on each call; the typed bindings below expect the view model to be an
			// ExternalPermissionListEditViewModel.
			BindingContext = new MvxBindingContext(viewModel);

			var bindingSet = this.CreateBindingSet<ExternalPermissionListEditView, ExternalPermissionListEditViewModel>();

			bindingSet.Bind(this)
				.For(view => view.Visibility)
				.To(vm => vm.Visibility)
				.WithConversion("Visibility")
				.OneWay();

			bindingSet.Bind(this)
				.For(view => view.ItemsSource)
				.To(vm => vm.Sections)
				.OneWay();

			bindingSet.Apply();
		}

		protected override ExternalPermissionListEditSectionView CreateItemView()
		{
			// attachToRoot is false because the recycler view adds the row itself; the cast
			// requires the layout's root element to be an ExternalPermissionListEditSectionView.
			return (ExternalPermissionListEditSectionView)LayoutInflater.From(Context)?.Inflate(Resource.Layout.Widget_Permissions_External_List_Edit_Section, this, false);
		}

		protected override void CreateItemBindings(ExternalPermissionListEditSectionView itemView)
		{
			// Inflation has already run OnFinishInflate on the row, so its renderer exists before
			// the bindings attach it.
			itemView.CreateBindings();
		}
	}
}
