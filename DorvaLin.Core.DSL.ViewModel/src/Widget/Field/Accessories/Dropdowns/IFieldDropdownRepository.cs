/*
 * Returns the dropdown view model for a field of an object type definition.
 */
#pragma warning disable CS1591

using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.Accessories.Dropdowns
{
    public interface IFieldDropdownRepository
    {
        IFieldDropdownViewModel GetDropdown(IObjectTypeDefinition objectTypeDefinition,
            IFieldDefinition fieldDefinition);
    }
}
