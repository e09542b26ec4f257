namespace DorvaLin.Core.DSL.ViewModel.Features.ProtocolActivation
{
    /// <summary>
    /// Interface to handle protocol calls called from the underlying platform browser.
    /// </summary>
    public interface IProtocolHandlerService
    {
        /// <summary>
        /// Does the protocol call require a session?
        /// </summary>
        /// <param name="protocolCall">The received protocol call</param>
        /// <returns>True if required</returns>
        bool RequiresSession(string protocolCall);

        /// <summary>
        /// Handles a received protocol call.
        /// </summary>
        /// <param name="protocolCall">The received protocol call</param>
        void HandleCall(string protocolCall);
    }
}
