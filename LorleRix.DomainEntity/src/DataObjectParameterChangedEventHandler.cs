/*
 * Handler signature shared by the ForeignEditPermissionChanged and SyncPermissionChanged events of
 * IDataObject.
 */
namespace LorleRix.DomainEntity
{
    public delegate void DataObjectParameterChangedEventHandler(object sender, DataObjectParameterChangedEventArgs eventArgs);
}
