/*
 * A widget view that sets up its bindings from a widget view model.
 */
namespace DorvaLin.Core.Framework.Widget.View {
    public interface IBindingOwnerWidgetViewBase {

        void SetBindings(WidgetViewModel viewModel);
    }
}
