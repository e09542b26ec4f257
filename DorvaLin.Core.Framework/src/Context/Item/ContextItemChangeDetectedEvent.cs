/*
 * Signature of handlers that receive the change-detecting context item that detected a change.
 */
namespace DorvaLin.Core.Framework.Context.Item
{
    public delegate void ContextItemChangeDetectedEventHandler(IContextItemWithChangeDetection contextItem);
}
