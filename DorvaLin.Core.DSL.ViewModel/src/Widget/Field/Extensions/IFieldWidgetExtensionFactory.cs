/*
 * Declares a factory returning any number of widget extensions for one field definition and its
 * extensible field view model.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.Extensions
{
    public interface IFieldWidgetExtensionFactory
    {
        IEnumerable<IFieldWidgetExtension>
            Create(IObjectTypeDefinition objectTypeDefinition, IFieldDefinition fieldDefinition,
                IExtensibleFieldViewModel extensibleFieldViewModel);
    }
}
