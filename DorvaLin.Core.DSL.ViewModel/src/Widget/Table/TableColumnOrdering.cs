/*
 * Holds one sort criterion, fixed once built: the sorted column, its direction, and a rank that
 * the table header prints beside the sort arrow.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Table
{
    public sealed class TableColumnOrdering
    {
        public ITableFieldColumn Column { get; }
        public SortOrderDirection Direction { get; }
        public int Rank { get; }

        public TableColumnOrdering(ITableFieldColumn column, SortOrderDirection direction, int rank)
        {
            Column = column;
            Direction = direction;
            Rank = rank;
        }
    }
}
