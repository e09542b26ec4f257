/*
 * Handler signature for the FieldsChanged event of IDataObject.
 */
namespace LorleRix.DomainEntity
{
    public delegate void DataObjectFieldsChangedEventHandler(object sender, DataObjectFieldsChangedEventArgs eventArgs);
}
