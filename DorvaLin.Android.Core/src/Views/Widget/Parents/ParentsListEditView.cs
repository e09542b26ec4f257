/*
 * Hosts the editable parents list as a widget. The constructor inflates Widget_ParentsListEdit
 * into this layout. SetBindings later connects the ParentsAdaptiveListEditView found there to the
 * widget view model. SetBindings must run after construction, because it looks up parentListView
 * among the inflated children.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Parents;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Parents
{
    [WidgetViewFor(typeof(ParentsListEditViewModel))]
    public class ParentsListEditView : BindingOwnerLinearLayout, IBindingOwnerWidgetView
    {
        public ParentsListEditView(Context context) : base(context)
        {
            // Fills the parent's width, and the height wraps the list.
            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            Inflate(Context, Resource.Layout.Widget_ParentsListEdit, this);
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // The binding context has to be set before the set is created and applied, because the
            // set binds against this context's view model.
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            var listView = FindViewById<ParentsAdaptiveListEditView>(Resource.Id.parentListView);
            var set = this.CreateBindingSet<ParentsListEditView, ParentsListViewModelBase>();
            set.Bind(listView).For(view => view.ItemsSource).To(vm => vm.Items);
            set.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility", null).OneWay();
            // Taps on a row go to the view model's ItemSelected.
            set.Bind(listView).For(view => view.ItemClick).To(vm => vm.ItemSelected);
            set.Apply();
        }
    }
}
