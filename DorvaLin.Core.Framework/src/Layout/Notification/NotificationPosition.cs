namespace DorvaLin.Core.Framework.Layout.Notification
{
    /// <summary>
    /// Top is the zero value, so an unset position means Top.
    /// </summary>
    public enum NotificationPosition
    {

        /// <summary>
        /// The notification is displayed on the upper border of the layout.
        /// </summary>
        Top,

        /// <summary>
        /// The notification is displayed on the lower border of the layout.
        /// </summary>
        Bottom

    }
}
