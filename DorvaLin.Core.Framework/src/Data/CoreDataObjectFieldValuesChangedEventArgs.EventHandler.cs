/*
 * Handler signature for ICoreDataObject.FieldValuesChanged, receiving the changed object.
 */
namespace DorvaLin.Core.Framework.Data
{
    public delegate void CoreDataObjectFieldValuesChangedEventHandler(ICoreDataObject coreDataObject,
        CoreDataObjectFieldValuesChangedEventArgs eventArgs);
}
