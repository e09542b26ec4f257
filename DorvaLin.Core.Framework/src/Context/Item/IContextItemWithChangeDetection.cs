/*
 * Declares a context item that raises an event when it detects a change.
 */
namespace DorvaLin.Core.Framework.Context.Item
{
    public interface IContextItemWithChangeDetection : IContextItem
    {
        event ContextItemChangeDetectedEventHandler ChangeDetected;
    }
}
