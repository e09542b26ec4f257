namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ConflictChecking
{
    /// <summary>
    /// Provides a "visual bag" to store the current conflict level. This does not store the conflicting appointments itself.
    /// </summary>
    public enum PermissionAvailabilityState
    {
        /// <summary>
        /// Not checked yet, or the result is unknown.
        /// </summary>
        Unknown,
        Available,
        /// <summary>
        /// At least one conflicting appointment was found.
        /// </summary>
        Busy
    }
}
