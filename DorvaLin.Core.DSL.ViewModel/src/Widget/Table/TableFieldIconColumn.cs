/*
 * Icon column tied to a named field that, unlike its base, can be made sortable; the first
 * constructor uses the base's default width and the second takes an explicit one.
 */
using DorvaLin.Core.Framework.Common.Geometry;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Table
{
    public class TableFieldIconColumn : TableIconColumn, ITableFieldColumn
    {
        public FieldName FieldName { get; }
        /// <summary>
        /// Replaces the base class's constant false with the value given to the constructor.
        /// </summary>
        public override bool Sortable { get; }
        
        public TableFieldIconColumn(string caption, FieldName fieldName, bool sortable)
            : base(caption)
        {
            FieldName = fieldName;
            Sortable = sortable;
        }

        public TableFieldIconColumn(string caption, FieldName fieldName, bool sortable, CrossDimension width)
            : base(caption, width)
        {
            FieldName = fieldName;
            Sortable = sortable;
        }
    }
}
