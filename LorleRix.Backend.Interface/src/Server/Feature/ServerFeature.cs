using System;
using System.Collections.Generic;
using System.Linq;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Interface.Server.Feature
{
    /// <summary>
    /// A feature that is available on the servers it names (any one of them is enough) and, where it
    /// requires other features, only while they are available too. Evaluated on every read from the
    /// current server type and version.
    /// </summary>
    public class ServerFeature : IServerFeature
    {
        private readonly Func<Func<IServerFeatureSet, IServerFeature>, bool> _requiredServerFeatureFunc;
        private readonly Func<ServerType?> _serverTypeFunc;
        private readonly Func<ServerVersionInformation> _serverVersionFunc;
        private readonly IList<ServerDescriptor> _serverDescriptors = new List<ServerDescriptor>();
        private readonly IList<Func<IServerFeatureSet, IServerFeature>> _requiredServerFeatures = new List<Func<IServerFeatureSet, IServerFeature>>();

        public ServerFeature(Func<Func<IServerFeatureSet, IServerFeature>, bool> requiredServerFeatureFunc,
            Func<ServerType?> serverTypeFunc,
            Func<ServerVersionInformation> serverVersionFunc)
        {
            _requiredServerFeatureFunc = requiredServerFeatureFunc;
            _serverTypeFunc = serverTypeFunc;
            _serverVersionFunc = serverVersionFunc;
        }

        public bool IsAvailable => CalculateIsAvailable();

        public ServerFeature AvailableOn(ServerDescriptor serverDescriptor)
        {
            _serverDescriptors.Add(serverDescriptor);
            return this;
        }

        public ServerFeature Requires(Func<IServerFeatureSet, IServerFeature> serverFeature)
        {
            _requiredServerFeatures.Add(serverFeature);
            return this;
        }

        /// <summary>
        /// Without requirements the named servers decide; requirements alone decide where no server
        /// is named, and otherwise both must hold.
        /// </summary>
        private bool CalculateIsAvailable()
        {
            if (!_requiredServerFeatures.Any())
            {
                return _serverDescriptors.Any(MatchesCurrentServer);
            }

            var requirementsMet = _requiredServerFeatures.All(_requiredServerFeatureFunc);
            return _serverDescriptors.Any() ? requirementsMet && _serverDescriptors.Any(MatchesCurrentServer) : requirementsMet;
        }

        private bool MatchesCurrentServer(ServerDescriptor serverDescriptor)
        {
            var serverType = _serverTypeFunc();
            if (serverType == null || serverType.Value != serverDescriptor.ServerType)
            {
                return false;
            }

            if (serverDescriptor.VersionFrom == null)
            {
                return true;
            }

            var serverVersion = _serverVersionFunc();
            if (serverVersion == null || !serverVersion.IsValid)
            {
                return false;
            }

            if (serverDescriptor.VersionFromOnlyAppliesToMajorVersion && serverDescriptor.VersionFrom.Major != serverVersion.Version.Major)
            {
                return false;
            }

            return serverDescriptor.VersionFrom <= serverVersion.Version;
        }
    }
}
