/*
 * Groups an extensible field view model with its default object type and field definitions.
 */
using DorvaLin.Core.DSL.Model.Data;

#nullable enable

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.Extensions
{
    /// <summary>
    /// As a record struct, two instances are equal when all three members are equal.
    /// </summary>
    public record struct FieldWidgetExtensionParameters(IExtensibleFieldViewModel FieldViewModel, IObjectTypeDefinition DefaultObjectTypeDefinition, IFieldDefinition DefaultFieldDefinition);
}
