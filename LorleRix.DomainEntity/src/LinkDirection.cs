namespace LorleRix.DomainEntity
{
    /// <summary>
    /// Base values that the other direction enums map onto.
    /// </summary>
    public enum LinkDirection
    {
        Bidirectional = 0,

        SourceToTarget = 1,

        TargetToSource = 2,

        /// <summary>
        /// Other names for the same directions, as the link hierarchy storage uses them.
        /// </summary>
        BothWays = Bidirectional,
        SourceTarget = SourceToTarget,
        TargetSource = TargetToSource
    }
}
