/*
 * Shares one server configuration and backend session across all feature sets through static
 * fields, so the static callbacks that each ServerFeature receives can report availability,
 * backend type and server version.
 */
namespace LorleRix.Backend.Server.Feature
{
    using Configuration;
    using DomainEntity;
    using Session;

    /// <summary> Base class for all server specific feature sets. </summary>
    public abstract class ServerFeatureSetBase
    {
        private static IServerConfiguration _serverConfiguration;
        private static IBackendSession _backendSession;
        
        protected static ServerDescriptor Gw => new ServerDescriptor(XrmBackend.Gw);
        protected static ServerDescriptor Open => new ServerDescriptor(XrmBackend.Open);
        protected static IServerFeatureSet Set { get; set; }

        /// <summary>
        /// Each construction overwrites the shared static state, so the last instance built decides
        /// what every feature reports.
        /// </summary>
        protected ServerFeatureSetBase(IServerConfiguration serverConfiguration, IBackendSession backendSession)
        {
            _serverConfiguration = serverConfiguration;
            _backendSession = backendSession;
        }

        protected static ServerFeature AServerFeature()
        {
            return new ServerFeature(EvaluateServerFeature, GetServerType, GetServerVersion);
        }

        private static bool EvaluateServerFeature(System.Func<IServerFeatureSet, IServerFeature> serverFeatureFunc)
        {
            // Until a derived class assigns Set, this returns false without calling the selector.
            return Set != null && serverFeatureFunc(Set).IsAvailable;
        }

        private static XrmBackend? GetServerType()
        {
            // Null when no configuration has been supplied, hence the nullable backend type.
            return _serverConfiguration?.Backend;
        }

        private static ServerVersionInformation GetServerVersion()
        {
            return _backendSession?.Metadata.ServerVersion;
        }
    }
}
