namespace DorvaLin.Core.Framework.Data.FieldHandler
{
    /// <summary>
    /// Matches any object type in registrations.
    /// </summary>
    public static class FieldHandlerConstants
    {
        /// <summary>
        /// A wildcard value used in FieldHandlerRegistrations that represents all object types,
        /// both database and custom fields types.
        /// </summary>
        public static string AllObjectTypeNames { get; } = "*";
    }
}
