/*
 * Link directions numbered like LinkDirection, so a cast between the two enums keeps the meaning.
 */
namespace LorleRix.DomainEntity
{
    using Newtonsoft.Json;

    public enum LinkDescriptionDirection
    {
        Bidirectional = (int)LinkDirection.Bidirectional,

        LeftToRight = (int)LinkDirection.SourceToTarget,

        RightToLeft = (int)LinkDirection.TargetToSource,

        /// <summary>
        /// These aliases carry the values 1 and 2.
        /// </summary>
        SourceTarget = LeftToRight,
        TargetSource = RightToLeft,
    }
}
