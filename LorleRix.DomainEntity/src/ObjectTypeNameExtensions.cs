namespace LorleRix.DomainEntity
{
    public static class ObjectTypeNameExtensions
    {
        /// <summary>
        /// True for the SOURCE qualification of a link query and for a source table name such as
        /// MS_CONTACTSOURCE (also when followed by a sub-table, MS_CONTACTSOURCE.FACEBOOK); false for null.
        /// </summary>
        public static bool IsSourceType(this ObjectTypeName objectTypeName)
        {
            if (objectTypeName == null)
            {
                return false;
            }
            var tableName = objectTypeName.ToString().Split('.')[0];
            return tableName == ObjectTypeName.SourceTypeName.ToString()
                || (tableName.StartsWith("MS_") && tableName.EndsWith("SOURCE"));
        }

        /// <summary>
        /// True for the TARGET qualification of a link query; false for null.
        /// </summary>
        public static bool IsTargetType(this ObjectTypeName objectTypeName)
        {
            return objectTypeName != null && objectTypeName == ObjectTypeName.TargetTypeName;
        }
    }
}
