/*
 * Pairs a field with an optional column width, where null means no width is given.
 */
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity
{
    public class DisplayColumn
    {
        public FieldName Field { get; }
        public int? Width { get; }

        public DisplayColumn(FieldName field, int? width)
        {
            Field = field;
            Width = width;
        }
    }
}
