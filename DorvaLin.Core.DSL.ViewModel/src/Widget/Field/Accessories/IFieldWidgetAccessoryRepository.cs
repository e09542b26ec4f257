/*
 * Groups the action button and dropdown repositories that supply accessories for field widgets.
 */
#pragma warning disable CS1591

using DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.Accessories.Dropdowns;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.Accessories
{
    public interface IFieldWidgetAccessoryRepository
    {
        IFieldActionButtonRepository ActionButtons { get; }
        IFieldDropdownRepository Dropdowns { get; }
    }
}
