/*
 * A table column bound to one named field of the row.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Table
{
    public interface ITableFieldColumn : ITableColumn
    {
        FieldName FieldName { get; }
    }
}
