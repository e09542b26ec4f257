/*
 * Turns a LinkObject into an immutable left/right pair with an adjusted direction. One ordering
 * follows the link's direction so the result never reads TargetToSource. The other puts the side
 * whose type name sorts lower under a caller-supplied comparer on the left. Instances come only
 * from the two factories or from Reverse.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity
{
    public class OrderedLinkObject
    {
        public LinkObject.Side Left { get; }

        public LinkObject.Side Right { get; }

        public LinkDirection Direction { get; }

        public string Attribute { get; }

        /// <summary>
        /// Swaps the sides of a TargetToSource link so it reads SourceToTarget; any other direction
        /// keeps source on the left.
        /// </summary>
        public static OrderedLinkObject CreateLeftToRightOrdered(LinkObject link)
        {
            if (link.Direction == LinkDirection.TargetToSource)
            {
                return new OrderedLinkObject(link.Target, link.Source, link.Attribute, 
                                                   LinkDirection.SourceToTarget);
            }
            else
            {
                return new OrderedLinkObject(link.Source, link.Target, link.Attribute, 
                                             link.Direction);
            }
        }

        /// <summary>
        /// When the sides are swapped the direction is reversed so it still describes the same
        /// link.
        /// </summary>
        public static OrderedLinkObject CreateTableOrdered(LinkObject link, IComparer<ObjectTypeName> linkTableComparer)
        {
            int comparisonResult = linkTableComparer.Compare(link.Source.ObjectTypeName, link.Target.ObjectTypeName);

            if (comparisonResult < 0)
                return new OrderedLinkObject(link.Source, link.Target, link.Attribute, 
                                             link.Direction);

            if (comparisonResult > 0)
                return new OrderedLinkObject(link.Target, link.Source, link.Attribute, 
                                             link.Direction.Reverse());

            // When both type names compare equal, it falls back to the left-to-right rule.
            if (link.Direction == LinkDirection.TargetToSource)
                return new OrderedLinkObject(link.Target, link.Source, link.Attribute, 
                                             LinkDirection.SourceToTarget);

            return new OrderedLinkObject(link.Source, link.Target, link.Attribute, 
                                         link.Direction);
        }

        private OrderedLinkObject(LinkObject.Side left, LinkObject.Side right, string attribute, 
                                  LinkDirection direction)
        {
            Left      = left;
            Right     = right;
            Attribute = attribute;
            Direction = direction;
        }

        /// <summary>
        /// Swaps the sides and reverses the direction, keeping the attribute.
        /// </summary>
        public OrderedLinkObject Reverse()
        {
            return new OrderedLinkObject(Right, Left, Attribute, Direction.Reverse());
        }
    }
}
