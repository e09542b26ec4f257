namespace LorleRix.DomainEntity
{
    public static class LinkDirectionExtensions
    {
        /// <summary>
        /// The direction seen from the other end; bidirectional stays bidirectional.
        /// </summary>
        public static LinkDirection Reverse(this LinkDirection direction)
        {
            switch (direction)
            {
                case LinkDirection.SourceToTarget:
                    return LinkDirection.TargetToSource;
                case LinkDirection.TargetToSource:
                    return LinkDirection.SourceToTarget;
                default:
                    return direction;
            }
        }
    }
}
