/*
 * Sets whether a notification sizes to its content or spans the full screen.
 */
namespace DorvaLin.Core.Framework.Layout.Notification
{
    public enum NotificationWidth
    {

        WrapContent,
        FullScreen

    }
}
