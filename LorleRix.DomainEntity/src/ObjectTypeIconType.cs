namespace LorleRix.DomainEntity
{
    /// <summary>
    /// A value of 0 means Record, which is also the default for an uninitialized field.
    /// </summary>
    public enum ObjectTypeIconType
    {
        /// <summary>
        /// A record (object).
        /// </summary>
        Record = 0,

        /// <summary>
        /// A view of an object.
        /// </summary>
        View,

        /// <summary>
        /// A link which points to a object.
        /// </summary>
        LinkWith
    }
}
