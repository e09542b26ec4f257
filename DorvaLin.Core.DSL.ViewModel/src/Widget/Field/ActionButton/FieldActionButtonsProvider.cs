using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton
{
    /// <summary>
    /// Where a field's action buttons are placed relative to the field line.
    /// </summary>
    public enum ActionButtonType
    {
        AboveTheLine,
        NextToTheLine
    }

    /// <summary>
    /// Produces the action button for one field.
    /// </summary>
    public interface IFieldActionButtonHandler
    {
        FieldActionButtonViewModel CreateActionButton(IObjectTypeDefinition objectTypeDefinition, IFieldDefinition fieldDefinition, 
            IFieldViewModel fieldViewModel, IContext context);
    }

    /// <summary>
    /// Handler chosen by inspecting the field definition rather than by a fixed name.
    /// </summary>
    public interface IFieldDefinitionBasedActionButtonHandler : IFieldActionButtonHandler
    {
        /// <summary>
        /// Lets the caller ask whether this handler applies before calling CreateActionButton.
        /// </summary>
        bool CanHandleField(IObjectTypeDefinition objectTypeDefinition, IFieldDefinition fieldDefinition);
    }

    /// <summary>
    /// Handler bound to one field of one object type, identified by the two names below.
    /// </summary>
    public interface IFieldNameBasedActionButtonHandler : IFieldActionButtonHandler
    {
        ObjectTypeName ObjectTypeName { get; }

        FieldName FieldName { get; }
    }
}
