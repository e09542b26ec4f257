/*
 * Declares a data object item that raises an event when its data object is replaced.
 */
namespace DorvaLin.Core.Framework.Context.Item
{
    public interface IContextItemWithReplaceableDataObject : IContextItemWithDataObject
    {
        event DataObjectReplacedEventHandler DataObjectReplaced;
    }
}
