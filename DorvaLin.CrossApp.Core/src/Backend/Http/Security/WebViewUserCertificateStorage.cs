/*
 * Keeps web-view certificate decisions per host key in three places: a session-aware set of
 * disallowed hosts, a dictionary of trust configurations that LoadStoredServerTrustConfigurations
 * builds for SessionAwareLazy, and the thumbprint map in
 * IApplicationStates.TrustedWebViewCertificates. SetServerTrustConfiguration writes only to the
 * dictionary and TrustCertificate writes only to the stored map, so a caller that wants both
 * updated must call both.
 */
using System;
using System.Collections.Generic;
using VelreRa.Caching;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Setting;
using LorleRix.Backend.Http.ServerCertificates;

namespace DorvaLin.CrossApp.Core.Backend.Http.Security;

internal class WebViewUserCertificateStorage : IWebViewUserCertificateStorage
{
    private readonly IApplicationStates _applicationStates;

    private readonly SessionAwareLazy<IDictionary<string, ServerTrustConfiguration>> _serverTrustConfigurations;

    private readonly SessionAwareUniqueValueCache<string> _disallowedHosts;

    public WebViewUserCertificateStorage(IApplicationStates applicationStates, ISessionAwareCacheManager sessionAwareCacheManager)
    {
        _applicationStates = applicationStates;
        _serverTrustConfigurations = new SessionAwareLazy<IDictionary<string, ServerTrustConfiguration>>(
            sessionAwareCacheManager,
            LoadStoredServerTrustConfigurations);

        // Host keys in this set are compared with OrdinalIgnoreCase. The trust dictionary built
        // below uses the default case-sensitive comparer.
        _disallowedHosts = new SessionAwareUniqueValueCache<string>(
            sessionAwareCacheManager,
            StringComparer.OrdinalIgnoreCase);
    }

    private IDictionary<string, ServerTrustConfiguration> LoadStoredServerTrustConfigurations()
    {
        var out_ = new Dictionary<string, ServerTrustConfiguration>();

        var thumbprintMap = _applicationStates.TrustedWebViewCertificates.Value;
        if (thumbprintMap != null)
        {
            foreach (var entry in thumbprintMap)
            {
                // Entries with a null or empty host key or thumbprint are skipped, so a host
                // stored with an empty thumbprint gets no trust configuration. A null map yields
                // an empty dictionary.
                if (string.IsNullOrEmpty(entry.Key) || string.IsNullOrEmpty(entry.Value))
                    continue;

                out_[entry.Key] = ServerTrustConfiguration.FromTrustedThumbprint(entry.Value);
            }
        }

        return out_;
    }

    public bool IsHostDisallowed(string hostKey)
    {
        return _disallowedHosts.Contains(hostKey);
    }

    public void SetHostDisallowed(string hostKey)
    {
        _disallowedHosts.Add(hostKey);
    }

    public bool TryGetServerTrustConfiguration(string hostKey, out ServerTrustConfiguration? serverTrustConfiguration)
    {
        return _serverTrustConfigurations.Value.TryGetValue(hostKey, out serverTrustConfiguration);
    }

    public void SetServerTrustConfiguration(string hostKey, ServerTrustConfiguration serverTrustConfiguration)
    {
        _serverTrustConfigurations.Value[hostKey] = serverTrustConfiguration;
    }

    public void TrustCertificate(string hostKey, string thumbprint)
    {
        // A null stored map is replaced by a new one, and assigning Value back stores the updated
        // map. The trust dictionary, if already built, is left unchanged here.
        var thumbprintMap = _applicationStates.TrustedWebViewCertificates.Value ?? new Dictionary<string, string>();
        thumbprintMap[hostKey] = thumbprint;
        _applicationStates.TrustedWebViewCertificates.Value = thumbprintMap;
    }
}
