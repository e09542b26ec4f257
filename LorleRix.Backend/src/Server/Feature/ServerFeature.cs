/*
 * Decides whether a feature is available on the current server by combining server descriptors
 * (backend type plus version range) with dependencies on other features. AvailableOn and Requires
 * add descriptors and required-feature selectors and return the same instance for chaining.
 * IsAvailable reads the injected backend, version and feature-check delegates each time it is
 * evaluated. Without requirements, some descriptor must match; with them, every requirement must
 * hold, plus a descriptor match if any descriptors were added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Server.Feature
{
    public class ServerFeature : IServerFeature
    {
        /// <summary>
        /// Recomputed on every read with no caching, so it follows whatever the delegates currently
        /// return.
        /// </summary>
        public bool IsAvailable => CalculateIsAvailable();

        /// <summary>
        /// Evaluates one required-feature selector; its boolean result decides whether that
        /// requirement is met.
        /// </summary>
        private readonly Func<Func<IServerFeatureSet, IServerFeature>, bool> _requiredServerFeatureFunc;
        private readonly Func<XrmBackend?> _backendTypeFunc;
        private readonly Func<ServerVersionInformation> _serverVersionFunc;
        /// <summary>
        /// Stays null until the first Requires call; HasRequiredServerFeatures uses the null to
        /// mean no requirements.
        /// </summary>
        private IList<Func<IServerFeatureSet, IServerFeature>> _requiredServerFeatures;
        /// <summary>
        /// Each pair is a conditional requirement, enforced only on servers matching its
        /// descriptor.
        /// </summary>
        private IList<Tuple<ServerDescriptor, Func<IServerFeatureSet, IServerFeature>>> _requiredServerFeaturesByServer;
        private readonly IList<ServerDescriptor> _serverDescriptors = new List<ServerDescriptor>();

        public ServerFeature(Func<Func<IServerFeatureSet,IServerFeature>, bool> requiredServerFeatureFunc,
            Func<XrmBackend?> backendTypeFunc, 
            Func<ServerVersionInformation> serverVersionFunc)
        {
            _requiredServerFeatureFunc = requiredServerFeatureFunc;
            _backendTypeFunc = backendTypeFunc;
            _serverVersionFunc = serverVersionFunc;
        }

        public ServerFeature AvailableOn(ServerDescriptor serverDescriptor)
        {
            _serverDescriptors.Add(serverDescriptor);
            return this;
        }

        public ServerFeature Requires(Func<IServerFeatureSet,IServerFeature> serverFeature)
        {
            if (_requiredServerFeatures == null)
            {
                _requiredServerFeatures = new List<Func<IServerFeatureSet, IServerFeature>>();
            }
            _requiredServerFeatures.Add(serverFeature);
            return this; 
        }

        public ServerFeature Requires(ServerDescriptor serverDescriptor, Func<IServerFeatureSet, IServerFeature> serverFeature)
        {
            if (_requiredServerFeaturesByServer == null)
            {
                _requiredServerFeaturesByServer = new List<Tuple<ServerDescriptor, Func<IServerFeatureSet, IServerFeature>>>();
            }
            _requiredServerFeaturesByServer.Add(new Tuple<ServerDescriptor, Func<IServerFeatureSet, IServerFeature>>(serverDescriptor, serverFeature));
            return this;
        }

        private bool CalculateIsAvailable()
        {
            // With neither requirements nor descriptors, Any over the empty descriptor list gives
            // false, so the feature is unavailable.
            if (!HasRequiredServerFeatures())
            {
                return MatchesAvailableServers();
            }
            // When requirements exist but no descriptors were added, only the requirements count,
            // because an empty descriptor list would otherwise always fail.
            return !HasOwnSpecifiedServers() ? MatchesRequiredServerFeatures() : MatchesRequiredServerFeatures() && MatchesAvailableServers();
        }

        private bool HasRequiredServerFeatures() => _requiredServerFeatures != null || _requiredServerFeaturesByServer != null;

        private bool HasOwnSpecifiedServers() => _serverDescriptors.Any();

        private bool MatchesRequiredServerFeatures()
        {
            if (_requiredServerFeatures == null || _requiredServerFeatures.All(MatchesServerFeature))
            {
                return _requiredServerFeaturesByServer == null || _requiredServerFeaturesByServer.All(MatchesServerFeature);
            }
            return false;
        }

        private bool MatchesAvailableServers() => _serverDescriptors.Any(MatchesCurrentServer);

        private bool MatchesCurrentServer(ServerDescriptor serverDescriptor) 
            => MatchesCurrentBackendType(serverDescriptor) && MatchesCurrentServerVersion(serverDescriptor);

        private bool MatchesCurrentBackendType(ServerDescriptor serverDescriptor)
        {
            var currentServerVersion = _backendTypeFunc();
            // An unknown backend type matches no descriptor.
            if (currentServerVersion == null)
            {
                return false;
            }
            return serverDescriptor.Backend == currentServerVersion;
        }

        private bool MatchesCurrentServerVersion(ServerDescriptor serverDescriptor)
        {
            // A descriptor with no bounds matches any version, even when version information is
            // missing or invalid.
            if (serverDescriptor.VersionFrom == null && serverDescriptor.VersionToExcluding == null)
            {
                return true;
            }
            var currentServerVersion = _serverVersionFunc();
            if (currentServerVersion == null || !currentServerVersion.IsValid)
            {
                return false;
            }
            if (serverDescriptor.VersionFrom != null)
            {
                // With this flag set, VersionFrom 9.1 rejects a current 10.0 because the majors
                // differ, although 10.0 is above 9.1.
                if (serverDescriptor.VersionFromOnlyAppliesToMajorVersion && serverDescriptor.VersionFrom.Major != currentServerVersion.Version.Major)
                {
                    return false;
                }
                if (serverDescriptor.VersionFrom > currentServerVersion.Version)
                {
                    return false;
                }
            }
            // The upper bound is exclusive: VersionToExcluding 9.0 rejects 9.0 and anything above.
            if (serverDescriptor.VersionToExcluding != null &&  serverDescriptor.VersionToExcluding <= currentServerVersion.Version)
            {
                return false;
            }
            return true;
        }

        private bool MatchesServerFeature(Func<IServerFeatureSet, IServerFeature> serverFeatureFunc) 
            => _requiredServerFeatureFunc(serverFeatureFunc);

        /// <summary>
        /// A requirement whose descriptor doesn't match the current server counts as met, so it
        /// only restricts matching servers.
        /// </summary>
        private bool MatchesServerFeature(Tuple<ServerDescriptor, Func<IServerFeatureSet, IServerFeature>> serverFeatureFuncByServer)
            => !MatchesCurrentServer(serverFeatureFuncByServer.Item1) || MatchesServerFeature(serverFeatureFuncByServer.Item2);
    }
}
