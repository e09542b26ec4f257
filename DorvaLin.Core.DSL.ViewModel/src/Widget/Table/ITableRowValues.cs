/*
 * Read access to one table row: caption, description, icon, and per-field display text, typed
 * value and field definition, each looked up by field name.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Imaging;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Table
{
    public interface ITableRowValues
    {
        string Caption { get; }
        string Description { get; }

        ICrossImage Icon { get; }

        string GetFieldDisplayValue(FieldName fieldName);
        T GetFieldValue<T>(FieldName fieldName);
        IFieldDefinition GetFieldDefinition(FieldName fieldName);
    }
}
