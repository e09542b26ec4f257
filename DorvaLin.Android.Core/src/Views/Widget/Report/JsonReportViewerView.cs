/*
 * Shows JSON reports in the shared web view control. SetBindings copies the report view model's
 * Channel and Uri one-way into the control's own properties, which drive what the web view shows.
 */
namespace DorvaLin.Android.Core.Views.Widget.Report;

using DorvaLin.Android.Core.Views.Controls.Web;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Report;
using DorvaLin.Core.Framework.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;

public class JsonReportViewerView : WebViewControl, IBindingOwnerWidgetView
{
    /// <summary>
    /// The cast throws if the view was created with a context that is not an Activity.
    /// </summary>
    public global::Android.Views.LayoutInflater LayoutInflater => ((global::Android.App.Activity)Context).LayoutInflater;

    public Cirrious.MvvmCross.Binding.BindingContext.IMvxBindingContext BindingContext { get; set; }

    public JsonReportViewerView(global::Android.Content.Context context) : base(context)
    {
    }

    public void SetBindings(WidgetViewModel viewModel)
    {
        // This context carries only the view model, with no Android context, unlike the
        // layout-based widget views.
        this.BindingContext = new Cirrious.MvvmCross.Binding.BindingContext.MvxBindingContext(viewModel);
        var bindingSet = this.CreateBindingSet<JsonReportViewerView, ReportViewerViewModel>();
        bindingSet.Bind(this).For(v => v.Channel).To((ReportViewerViewModel vm) => vm.Channel).OneWay();
        bindingSet.Bind(this).For(v => v.Uri).To((ReportViewerViewModel vm) => vm.Uri).OneWay();
        bindingSet.Apply();
    }
}
