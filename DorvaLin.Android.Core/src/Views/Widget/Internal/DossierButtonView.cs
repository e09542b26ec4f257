/*
 * Button widget for DossierButtonViewModel whose layout comes from inflation rather than being
 * built in code. SetBindings looks up the inflated button and binds its caption, click command and
 * accessibility text, plus this view's visibility, so it must run after the layout content is
 * present.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Internal
{
  [WidgetViewFor(typeof(DossierButtonViewModel))]
  [InflateWidgetView]
  [Register("dorvaLin.android.core.views.widget.internal.DossierButtonView")]
  public class DossierButtonView : FrameLayout, IBindingOwnerWidgetView
  {
    /// <summary>
    /// Requires the Context to be an Activity; any other Context makes this cast throw.
    /// </summary>
    public LayoutInflater LayoutInflater => ((Android.App.Activity) Context).LayoutInflater;

    public IMvxBindingContext BindingContext { get; set; }

    public DossierButtonView(Context context, IAttributeSet attrs) : base(context, attrs)
    {
    }

    public void SetBindings(WidgetViewModel viewModel)
    {
      var dossierButton = FindViewById<Button>(Resource.Id.dossierButton);

      BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

      var bindingSet = this.CreateBindingSet<DossierButtonView, DossierButtonViewModel>();
      bindingSet.Bind(dossierButton).For(view => view.Text).To(vm => vm.Caption).OneWay();
      bindingSet.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();
      bindingSet.Bind(dossierButton).For("Click").To(vm => vm.ButtonClickedCommand).OneWay();
      bindingSet.Bind(dossierButton).For("ContentDescription").To(vm => vm.AccessibilityId).OneWay();
      bindingSet.Apply();
    }

    public static readonly int LayoutId = Resource.Layout.Widget_Internal_DossierButton;
  }
}
