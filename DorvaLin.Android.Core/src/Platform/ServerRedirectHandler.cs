/*
 * Supplies an Android-backed HttpClient, for the base class's use, that does not follow server
 * redirects itself.
 */
using System.Net.Http;

using Xamarin.Android.Net;

using DorvaLin.Core.DSL.ViewModel.Login;
using DorvaLin.Core.Framework.Layout;

namespace DorvaLin.Android.Core.Platform
{
    public class ServerRedirectHandler : ServerRedirectHandlerBase
    {
        public ServerRedirectHandler(FollowRedirectionMethod followRedirectionMethod, IWindowManager windowManager) : base(followRedirectionMethod, windowManager)
        {
        }

        /// <summary>
        /// Each read of this property builds a new handler and a new client.
        /// </summary>
        protected override HttpClient HttpClient
        {
            get
            {
                // With auto-redirect off, 3xx responses are returned to the caller instead of
                // being followed by the handler.
                AndroidClientHandler httpClientHandler = new AndroidClientHandler { AllowAutoRedirect = false };
                return new HttpClient(httpClientHandler);
            }
        }
    }
}
