/*
 * Draws a progress display for ScriptedProgressViewModel in read state using ProgressRenderer, and
 * shows or hides itself through the view model's Visibility.
 */
using Android.Content;
using Android.Views;

using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;

using DorvaLin.Android.Core.Rendering.View;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Summary;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Summary
{
    [WidgetViewFor(typeof (ScriptedProgressViewModel), DorvaLin.Core.DSL.Model.Form.FormState.Read)]
    public class ScriptedProgressView : BindingOwnerRenderableView, IBindingOwnerWidgetView
    {
        public ScriptedProgressView (Context context) : base (context)
        {
            Renderer = new ProgressRenderer ();
        }

        public void SetBindings (WidgetViewModel viewModel)
        {
            // DataContext hands the view model to the rendered view, and the new binding context
            // serves the binding set built below; only Visibility is bound, through the
            // "Visibility" converter.
            DataContext = viewModel;
            BindingContext = new MvxBindingContext (viewModel);

            var set = this.CreateBindingSet<ScriptedProgressView, ScriptedProgressViewModel> ();
            set.Bind (this).For (view => view.Visibility).To (vm => vm.Visibility).WithConversion ("Visibility").OneWay ();

            set.Apply ();
        }
    }
}
