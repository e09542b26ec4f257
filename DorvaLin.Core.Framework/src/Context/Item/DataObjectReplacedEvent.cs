/*
 * Signature of handlers told that a context item's data object was replaced.
 */
namespace DorvaLin.Core.Framework.Context.Item
{
	public delegate void DataObjectReplacedEventHandler(IContextItemWithDataObject contextItem,
        DataObjectReplacedEventArgs eventArgs);
}
