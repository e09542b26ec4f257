/*
 * Handles "oauth" link activations, which do not need an open session, by reading the "code" and
 * "state" parameters and passing them to the web authenticator. A missing parameter is raised as
 * an ArgumentException and, like any other exception, is sent to
 * HandleAuthenticationCallbackException, so no exception leaves the method. The returned task has
 * always already completed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Features.LinkActivation;

namespace DorvaLin.CrossApp.Core.Session.Authentication.OAuth
{
    [LinkActivationHandler("oauth", RequiresSession = false)]
    public class OAuthCallbackLinkActivationHandler : ILinkActivationHandler
    {
        private const string CODE_PARAMETER_KEY = "code";
        private const string STATE_PARAMETER_KEY = "state";

        private readonly IOAuthWebAuthenticator _oAuthWebAuthenticator;

        public OAuthCallbackLinkActivationHandler(IOAuthWebAuthenticator oAuthWebAuthenticator)
        {
            _oAuthWebAuthenticator = oAuthWebAuthenticator;
        }

        public Task HandleCallAsync(IReadOnlyCollection<string> parts, IReadOnlyDictionary<string, string> parameters)
        {
            try
            {
                if (!parameters.TryGetValue(CODE_PARAMETER_KEY, out string code))
                    throw new ArgumentException("Missing required parameter code");

                if (!parameters.TryGetValue(STATE_PARAMETER_KEY, out string state))
                    throw new ArgumentException("Missing required parameter state");

                // The argument order is state first, then code.
                _oAuthWebAuthenticator.HandleAuthenticationCallback(state, code);
            }
            catch (Exception e)
            {
                _oAuthWebAuthenticator.HandleAuthenticationCallbackException(e);
            }

            return Task.CompletedTask;
        }
    }
}
