namespace LorleRix.DomainEntity
{
    public static partial class FieldNames
    {
        /// <summary>
        /// Object type names as constants, for attribute arguments.
        /// </summary>
        public struct DataObject
        {
            public struct Name
            {
                public const string Address = "ADDRESS";
            }
        }
    }
}
