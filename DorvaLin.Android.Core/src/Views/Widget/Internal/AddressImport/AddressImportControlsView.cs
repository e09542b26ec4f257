/*
 * Android view for the address-import controls view model. Construction installs an
 * AddressImportControlsRenderer as the renderer, and SetBindings only stores the view model as
 * DataContext; drawing and binding are left to the base class and renderer.
 */
using Android.Content;
using DorvaLin.Android.Core.Rendering.View;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.AddressImport;
using DorvaLin.Core.Framework.Widget.View;


namespace DorvaLin.Android.Core.Views.Widget.Internal.AddressImport
{
    [WidgetViewFor(typeof(AddressImportControlsViewModel))]
    public class AddressImportControlsView : BindingOwnerRenderableView, IBindingOwnerWidgetView
    {
        public AddressImportControlsView(Context context) : base(context)
        {
            this.Renderer = new AddressImportControlsRenderer();
        }

        public void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel)
        {
            this.DataContext = viewModel;
        }
    }
}
