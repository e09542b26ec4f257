/*
 * A plain list of object values whose string form is always empty, whatever elements it holds.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity
{
    public class ArrayFieldValueList:List<object>
    {
        public ArrayFieldValueList()
        {
        }

        public ArrayFieldValueList(IEnumerable<object> collection)
            : base(collection)
        {
        }

        public override string ToString()
        {
            return string.Empty;
        }
    }
}
