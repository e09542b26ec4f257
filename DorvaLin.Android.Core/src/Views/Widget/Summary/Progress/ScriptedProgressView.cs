/*
 * Read-state widget view for ScriptedProgressViewModel that draws through a ProgressRenderer and
 * binds only its visibility to the view model.
 */
namespace DorvaLin.Android.Core.Views.Widget.Summary.Progress
{
    using global::Android.Content;

    using Cirrious.MvvmCross.Binding.BindingContext;

    using DorvaLin.Android.Core.Rendering.View;
    using DorvaLin.Android.Core.Views.Bindable;
    using DorvaLin.Core.DSL.Model.Form;
    using DorvaLin.Core.DSL.ViewModel.Widget.Summary.Progress;
    using DorvaLin.Core.Framework.Widget;
    using DorvaLin.Core.Framework.Widget.View;

    [WidgetViewFor(typeof(ScriptedProgressViewModel), formState: FormState.Read)]
    public class ScriptedProgressView : BindingOwnerRenderableView, IBindingOwnerWidgetView
    {
        public ScriptedProgressView(Context context) : base(context)
        {
            // The renderer is fixed at construction, so drawing is available before any bindings
            // exist.
            Renderer = new ProgressRenderer();
        }
        
        public void SetBindings(WidgetViewModel viewModel)
        {
            // The data context is set before the binding set is built, so the bindings resolve
            // against this view model.
            DataContext = viewModel;

            var set = this.CreateBindingSet<ScriptedProgressView, ScriptedProgressViewModel>();

            set.Bind(this)
                .For(view => view.Visibility)
                .To(vm => vm.Visibility)
                .WithConversion("Visibility")
                .OneWay();

            // No binding takes effect until Apply runs.
            set.Apply();
        }
    }
}
