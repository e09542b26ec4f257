/*
 * The two actions a direct permissions change can report.
 */
namespace DorvaLin.Core.Framework.Data.Handler.Permission.Direct {
    public enum CoreDirectPermissionsChangedEventAction {
        Added,
        Removed
    }
}
