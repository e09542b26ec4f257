/*
 * Provides the shared plumbing for feature declarations: Gw and Open descriptors, a feature
 * factory, and callbacks for the server type, the version and the registered set. Provider,
 * session and Set are all static, so each construction replaces them for the features of every
 * instance.
 */
using System;
using LorleRix.Backend.Interface.Server.Provider;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Interface.Server.Feature
{
    public abstract class ServerFeatureSetBase
    {
        protected ServerFeatureSetBase(IServerTypeProvider serverTypeProvider, ISession session)
        {
            _serverTypeProvider = serverTypeProvider;
            _session = session;
        }

        private static IServerTypeProvider _serverTypeProvider;
        private static ISession _session;

        protected static ServerDescriptor Gw => new ServerDescriptor(ServerType.Gw);

        protected static ServerDescriptor Open => new ServerDescriptor(ServerType.Open);

        protected static IServerFeatureSet Set { get; set; }

        /// <summary>
        /// Passes callbacks rather than values, so the server type and version are read whenever a
        /// feature calls them.
        /// </summary>
        protected static ServerFeature AServerFeature() => new ServerFeature(EvaluateServerFeature, GetServerType, GetServerVersion);

        private static bool EvaluateServerFeature(Func<IServerFeatureSet, IServerFeature> serverFeatureFunc) => Set != null && serverFeatureFunc(Set).IsAvailable;

        private static ServerType? GetServerType() => _serverTypeProvider?.ServerType;

        private static ServerVersionInformation GetServerVersion() => _session?.ServerVersion;
    }
}
