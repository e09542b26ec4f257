/*
 * Treats command items as equal when both are toolbar items with the same non-empty CommandId,
 * compared ordinally.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Core.Framework.Widget.Header
{
    public class ToolbarCommandItemComparer : IEqualityComparer<ICommandItem>
    {
        public static readonly ToolbarCommandItemComparer Default = new ToolbarCommandItemComparer();

        public bool Equals(ICommandItem commandItem1, ICommandItem commandItem2)
        {
            var item1 = commandItem1 as IToolbarCommandItem;
            if (item1 != null)
            {
                var item2 = commandItem2 as IToolbarCommandItem;
                // Items that are not toolbar items, or whose first side has an empty id, are never
                // equal, not even to themselves.
                if (item2 != null && !string.IsNullOrEmpty(item1.CommandId))
                {
                    return item1.CommandId.Equals(item2.CommandId, StringComparison.Ordinal);
                }
            }

            return false;
        }

        public int GetHashCode(ICommandItem commandItem)
        {
            var item = commandItem as IToolbarCommandItem;
            if (item != null && !string.IsNullOrEmpty(item.CommandId))
            {
                // This matches Equals, so two items with the id "save" get the same hash, while
                // other items fall back to their own hash code.
                return item.CommandId.GetHashCode();
            }

            return commandItem.GetHashCode();
        }
    }
}
