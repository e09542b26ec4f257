/*
 * Registers a widget view for RecordSummaryViewModel in view state with the default style. Drawing
 * is handed to a RecordSummaryRenderer, and binding only sets the view model as the data context.
 */
using Android.Content;
using DorvaLin.Core.DSL.ViewModel.Widget.Layout;
using DorvaLin.Android.Core.Rendering.View;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Layout
{
    [WidgetViewFor(typeof(RecordSummaryViewModel), FormState.View, FormStyle.Default)]
    public class RecordSummaryView : BindingOwnerRenderableView, IBindingOwnerWidgetView
    {
        public RecordSummaryView(Context context)
            : base(context)
        {
            Renderer = new RecordSummaryRenderer();
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            DataContext = viewModel;
        }
    }
}
