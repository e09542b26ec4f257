namespace LorleRix.DomainEntity
{
    using System.Runtime.Serialization;

    /// <summary>Identifies the two possible sort directions of a list.</summary>
    public enum SortOrderDirection
    {
        /// <summary>Sort by ascending value</summary>
        [EnumMember(Value = "ASC")]
        Ascending = 0,

        /// <summary>Sort by descending value</summary>
        [EnumMember(Value = "DESC")]
        Descending = 1
    }
}
