namespace DorvaLin.Core.Framework.Scripting.Permission
{
    /// <summary>
    /// Members have the implicit values 0 to 5 in declared order; inserting a member shifts the
    /// later values, which matters wherever levels are compared or stored as numbers.
    /// </summary>
    internal enum ScriptDirectPermissionLevel
    {

        /// <summary>
        /// Read permission only
        /// </summary>
        READ,

        /// <summary>
        /// Clone permission
        /// </summary>
        DUPLICATE,

        /// <summary>
        /// With state change date
        /// </summary>
        READ_CHANGE_TIMES,

        /// <summary>
        /// Indicates permission to edit data permanently in UI for INSERT / UPDATE
        /// </summary>
        EDIT,

        /// <summary>
        /// Indicates permission to delete
        /// </summary>
        DELETE,

        /// <summary>
        /// Indicates full access
        /// </summary>
        FULL_ACCESS,

    }
}
