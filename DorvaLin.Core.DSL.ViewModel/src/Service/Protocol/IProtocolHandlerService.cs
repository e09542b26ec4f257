/*
 * Handles a protocol call string at once, or registers it to be handled later together with other
 * deferred calls.
 */
namespace DorvaLin.Core.DSL.ViewModel.Service.Protocol
{
    public interface IProtocolHandlerService
    {
        void HandleCall(string protocolCall);

        void RegisterDeferredCall(string protocolCall);

        void HandleDeferredCalls();
    }
}
