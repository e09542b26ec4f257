namespace DorvaLin.Core.Framework.Scripting.Permission {
    /// <summary>
    /// Script permission owner type.
    /// </summary>
    public enum ScriptPermissionOwnerType {

        /// <summary>
        /// Permission granted to user.
        /// </summary>
        USER,

        /// <summary>
        /// Permission granted to group.
        /// </summary>
        GROUP,

        /// <summary>
        /// Permission granted to resource.
        /// </summary>
        RESOURCE,

        /// <summary>
        /// Permission granted to portal user.
        /// </summary>
        PORTALUSER

    }

}
