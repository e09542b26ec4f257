namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Coloring
{
    /// <summary>
    /// Represents a predefined color for calendar coloring features.
    /// The entries are hard coded so we can map them to config strings
    /// </summary>
    public enum TeamColorEntry
    {
        /// <summary>
        /// Changing the order of these values changes the mapping to config strings shown in the
        /// trailing comments.
        /// </summary>
        CurrentUser, //"ProcessUser"
        /// <summary>
        /// The numbered owners 1 to 7 match the index in the config string.
        /// </summary>
        PermissionOwner1, // Calendar:1 or OwnerOfPermission:1
        PermissionOwner2,
        PermissionOwner3,
        PermissionOwner4,
        PermissionOwner5,
        PermissionOwner6,
        PermissionOwner7,
        /// <summary>
        /// The color used for all other entries.
        /// </summary>
        Common,
    }
}
