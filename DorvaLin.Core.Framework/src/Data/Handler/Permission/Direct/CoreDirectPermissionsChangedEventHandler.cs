/*
 * Direct permission change event: the changed data object plus arguments.
 */
namespace DorvaLin.Core.Framework.Data.Handler.Permission.Direct {
    public delegate void CoreDirectPermissionsChangedEventHandler( ICoreDataObject coreDataObject, CoreDirectPermissionsChangedEventArgs eventArgs );
}
