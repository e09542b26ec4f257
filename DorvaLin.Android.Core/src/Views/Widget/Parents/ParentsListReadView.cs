/*
 * Hosts the read-only parents list as a widget. It inflates Widget_ParentsListRead and, in
 * SetBindings, binds the ParentsAdaptiveListReadView found there to the view model. It matches the
 * edit host except that the binding set targets ParentsListReadViewModel and also binds a radial
 * menu command to the list.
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
    [WidgetViewFor(typeof(ParentsListReadViewModel))]
    public class ParentsListReadView : BindingOwnerLinearLayout, IBindingOwnerWidgetView
    {
        public ParentsListReadView(Context context) : base(context)
        {
            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            Inflate(Context, Resource.Layout.Widget_ParentsListRead, this);
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            var listView = FindViewById<ParentsAdaptiveListReadView>(Resource.Id.parentListView);
            // The set is typed on ParentsListReadViewModel, which supplies OpenRadialMenuCommand
            // along with Items, Visibility and ItemSelected.
            var set = this.CreateBindingSet<ParentsListReadView, ParentsListReadViewModel>();
            set.Bind(listView).For(view => view.ItemsSource).To(vm => vm.Items);
            set.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility", null).OneWay();
            set.Bind(listView).For(view => view.ItemClick).To(vm => vm.ItemSelected);
            // RadialMenuOnList is a custom binding target named by string. OneWay pushes the
            // command from the view model to the list only.
            set.Bind(listView).For("RadialMenuOnList").To(vm => vm.OpenRadialMenuCommand).OneWay();
            set.Apply();
        }
    }
}
