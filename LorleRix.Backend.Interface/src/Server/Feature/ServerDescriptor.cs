using System;

namespace LorleRix.Backend.Interface.Server.Feature
{
    /// <summary>
    /// A server type with an optional lowest version that a feature needs; the builder methods
    /// change this instance and return it.
    /// </summary>
    public class ServerDescriptor
    {
        public ServerType ServerType { get; }

        public Version VersionFrom { get; private set; }

        /// <summary>
        /// The lowest version then also fixes the major version: from 19.2 rejects 20.1.
        /// </summary>
        public bool VersionFromOnlyAppliesToMajorVersion { get; private set; }

        public ServerDescriptor(ServerType serverType)
        {
            ServerType = serverType;
        }

        public ServerDescriptor FromVersion(int major, int minor = 0, int build = 0, int revision = 0)
        {
            VersionFrom = new Version(major, minor, build, revision);
            VersionFromOnlyAppliesToMajorVersion = false;
            return this;
        }

        public ServerDescriptor ThisMajorVersionOnly()
        {
            VersionFromOnlyAppliesToMajorVersion = true;
            return this;
        }
    }
}
