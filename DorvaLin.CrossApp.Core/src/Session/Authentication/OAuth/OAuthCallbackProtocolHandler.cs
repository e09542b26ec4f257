/*
 * Receives the "oauth" protocol callback and hands its code and state to the waiting OAuth
 * authenticator, without needing a session. Both parameters are required. If either is missing, or
 * the authenticator's callback throws, the exception goes to the authenticator's exception handler
 * instead of the caller. The returned task is already completed in every case.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Features.ProtocolActivation;

namespace DorvaLin.CrossApp.Core.Session.Authentication.OAuth
{
    /// <summary>
    /// Handles callbacks from an OAuth authentication flow, calling back into the waiting authentication by HandleCallBack.
    /// </summary>
    [ProtocolHandler("oauth", RequiresSession = false)]
    public class OAuthCallbackProtocolHandler : IProtocolHandler
    {
        private const string CODE_PARAMETER_KEY = "code";
        private const string STATE_PARAMETER_KEY = "state";

        private readonly IOAuthWebAuthenticator _oAuthWebAuthenticator;

        /// <summary>
        /// Contructor setting the OAuth web auth to be called back by HandleAuthenticationCallback
        /// </summary>
        /// <param name="oAuthWebAuthenticator"></param>
        public OAuthCallbackProtocolHandler(IOAuthWebAuthenticator oAuthWebAuthenticator)
        {
            _oAuthWebAuthenticator = oAuthWebAuthenticator;
        }

        /// <inheritdoc />
        public Task HandleCallAsync(IReadOnlyCollection<string> parts, IReadOnlyDictionary<string, string> parameters)
        {
            try
            {
                if (!parameters.TryGetValue(CODE_PARAMETER_KEY, out string code))
                {
                    // Thrown only to be caught below, so a missing code reaches the authenticator
                    // as an ArgumentException rather than ending the call.
                    throw new ArgumentException($"Missing required parameter {CODE_PARAMETER_KEY}");
                }
                // The state value is passed on as the request id, so the authenticator can match
                // this callback to its pending request.
                if (!parameters.TryGetValue(STATE_PARAMETER_KEY, out string requestId))
                {
                    throw new ArgumentException($"Missing required parameter {STATE_PARAMETER_KEY}");
                }
                _oAuthWebAuthenticator.HandleAuthenticationCallback(requestId, code);
            }
            catch (Exception ex)
            {
                // Every exception type lands here, including any thrown by
                // HandleAuthenticationCallback itself.
                _oAuthWebAuthenticator.HandleAuthenticationCallbackException(ex);
            }
            return Task.CompletedTask;
        }
    }
}
