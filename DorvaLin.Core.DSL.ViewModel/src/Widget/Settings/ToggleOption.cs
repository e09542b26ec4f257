namespace DorvaLin.Core.DSL.ViewModel.Widget.Settings
{
    /// <summary>
    ///     Declares the override rule of a toggle setting
    /// </summary>
    public enum ToggleOption
    {
        /// <summary>
        ///     No changes to defaults
        /// </summary>
        None,

        /// <summary>
        ///     The toggle of the platform setting changes to be "at least one" selected
        /// </summary>
        AtLeastOne
    }
}
