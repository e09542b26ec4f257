/*
 * Returns the action buttons for a field, given its object type and field definitions, its view
 * model and the current context.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Context;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton
{
    public interface IFieldActionButtonRepository
    {
        IEnumerable<FieldActionButtonViewModel> GetActionButtons(IObjectTypeDefinition objectTypeDefinition, IFieldDefinition fieldDefinition, IFieldViewModel fieldViewModel, IContext context);
    }
}
