/*
 * Foreign access permission change event: the affected data object and its arguments.
 */
namespace DorvaLin.Core.Framework.Data.Handler.Permission.ForeignAccess {
    public delegate void CoreForeignAccessPermissionsChangedEventHandler( ICoreDataObject coreDataObject, CoreForeignAccessPermissionsChangedEventArgs eventArgs );
}
