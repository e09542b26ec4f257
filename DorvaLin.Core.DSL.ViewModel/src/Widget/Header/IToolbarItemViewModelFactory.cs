/*
 * Creates toolbar command button view models from a button definition and the form view model that
 * owns them.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.Framework.Form;

#pragma warning disable CS1591

namespace DorvaLin.Core.DSL.ViewModel.Widget.Header
{
    public interface IToolbarItemViewModelFactory
    {
        ToolbarCommandButtonViewModel CreateCommandButton(IFormViewModel ownerForm,
            IToolbarCommandButtonDefinition definition);
    }
}
