/*
 * Describes a backend together with an optional version range. The range is built by chaining
 * FromVersion, ToVersionExcluding and ThisMajorVersionOnly on one instance. Each call changes the
 * same object and returns it. Order matters: FromVersion clears the major-only flag, so calling it
 * after ThisMajorVersionOnly undoes that setting.
 */
using System;

namespace LorleRix.Backend.Server.Feature
{
    public class ServerDescriptor
    {
		public XrmBackend Backend { get; }

		public Version VersionFrom { get; private set; }
		public bool VersionFromOnlyAppliesToMajorVersion { get; private set; }
		public Version VersionToExcluding { get; private set; }

		public ServerDescriptor(XrmBackend backend)
		{
			Backend = backend;            
		}

		public ServerDescriptor FromVersion(int major, int minor = 0, int build = 0, int revision = 0)
		{
			VersionFrom = new Version(major, minor, build, revision);
			VersionFromOnlyAppliesToMajorVersion = false;
			return this;
		}
		public ServerDescriptor ToVersionExcluding(int major, int minor = 0, int build = 0, int revision = 0)
		{
			VersionToExcluding = new Version(major, minor, build, revision);
			return this;
		}
		public ServerDescriptor ThisMajorVersionOnly()
		{
			VersionFromOnlyAppliesToMajorVersion = true;
			return this;
		}
	}
}
