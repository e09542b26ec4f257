using System;

namespace DorvaLin.Core.DSL.ViewModel.Features.LinkActivation
{
    /// <summary>
    /// Handles app links that carry API calls.
    /// </summary>
    public interface ILinkActivationService
    {
        /// <summary>
        /// True when handling the link needs a logged in session.
        /// </summary>
        bool RequiresSession(Uri uri);

        /// <summary>
        /// handles an URI with an api call (https://[apiUrl]/api/...).
        /// searches for a valid API-Handler with the name given after "api" in the URI
        /// and executes it's "HandleCall"-Method
        /// </summary>
        void HandleCall(Uri uri);
    }
}
