/*
 * Signature for handlers of context error events, taking a sender and error arguments.
 */
namespace DorvaLin.Core.Framework.Context
{
    public delegate void ContextErrorEventHandler(object sender, ContextErrorEventArgs eventArgs);
}
