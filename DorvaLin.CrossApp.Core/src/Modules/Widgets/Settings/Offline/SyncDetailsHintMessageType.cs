/*
 * Severity of a sync details hint: info, warning or error.
 */
namespace DorvaLin.CrossApp.Core.Modules.Widgets.Settings.Offline
{
    public enum SyncDetailsHintMessageType
    {
        Info = 0,
        Warning = 1,
        Error = 2
    }
}
