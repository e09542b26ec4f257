/*
 * Abstract HttpClientHandler base for platform handlers, adding a caching switch, a Timeout that
 * starts at 30 seconds, redirects turned on in the constructor, and a CustomServerTrust whose
 * setter calls a virtual hook.
 */
using System;
using System.Net.Http;
using DorvaLin.CrossApp.Core.Session;
using LorleRix.Backend.Http.ServerCertificates;

namespace DorvaLin.CrossApp.Core.Backend.Http.Client
{
    public abstract class NativeHttpClientHandler : HttpClientHandler
    {
        protected const long DefaultTimeoutMsecs = 30000;
        protected const bool DefaultFollowsRedirects = true;

        public bool DisableCaching { get; set; }

        private ServerTrustConfiguration? _customServerTrust;

        /// <summary>
        /// Setting it lets the platform handler apply the new trust to its client (OnCustomServerTrustChanged).
        /// </summary>
        public ServerTrustConfiguration? CustomServerTrust
        {
            get { return _customServerTrust; }
            set
            {
                _customServerTrust = value;
                // The hook runs after the field is stored, so an override reads the new value. It
                // fires on every set, including null or an unchanged value.
                OnCustomServerTrustChanged();
            }
        }

        protected virtual void OnCustomServerTrustChanged()
        {
        }

        public TimeSpan Timeout { get; set; } = TimeSpan.FromMilliseconds(DefaultTimeoutMsecs);

        protected NativeHttpClientHandler() : base()
        {
            AllowAutoRedirect = DefaultFollowsRedirects;
        }
    }
}
