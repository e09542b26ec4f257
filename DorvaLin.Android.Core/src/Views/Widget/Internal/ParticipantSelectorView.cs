/*
 * Permission selector variant for ParticipantSelectorViewModel that keeps the tab layout and
 * SetChildren of PermissionOwnerSelectorView but replaces its bindings. The override binds only
 * visibility, passed through the Visibility converter, against the participant view model instead
 * of PermissionOwnerSelectorViewModel.
 */
using Android.Content;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.PermissionSelector;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Android.Core.Views.Widget.Internal
{
  [WidgetViewFor(typeof(ParticipantSelectorViewModel))]
  public class ParticipantSelectorView : PermissionOwnerSelectorView
  {
    public ParticipantSelectorView(Context context) : base(context){}

    public override void SetBindings(WidgetViewModel viewModel)
    {
      BindingContext = new MvxAndroidBindingContext(Context, this, viewModel); 
      
      var bindingSet = this.CreateBindingSet<ParticipantSelectorView, ParticipantSelectorViewModel>();
      bindingSet.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();

      bindingSet.Apply();
    }
  }
}
