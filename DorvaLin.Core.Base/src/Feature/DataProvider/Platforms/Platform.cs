/*
 * Describes a platform as a type, an optional subtype and an optional version, with shared
 * instances for each known platform. The constructor is private, so new values come only from
 * those instances or from V. ToString builds a readable label from the parts that are set.
 */
using System;
using System.Text;
using VelreRa.Extensions;

namespace DorvaLin.Core.Base.Feature.DataProvider.Platforms
{
	public class Platform
	{
		public enum PlatformType
		{
			Android,
			iOS,
			Windows
		}

		private const string SUBTYPE_IOS_MAC = "mac";
		public static Platform Android { get; } = new Platform(PlatformType.Android);
		public static Platform iOS { get; } = new Platform(PlatformType.iOS);
		public static Platform Mac { get; } = new Platform(PlatformType.iOS, SUBTYPE_IOS_MAC);
		public static Platform Windows { get; } = new Platform(PlatformType.Windows);

		public Platform.PlatformType Type { get; }
		public string SubType { get; }
		public Version Version { get; }

		private Platform(Platform.PlatformType type, string subType = null, Version version = null)
		{
			Type = type;
			SubType = subType;
			Version = version;
		}

		public Platform V(int major, int minor = 0, int build = 0, int revision = 0)
		{
			return new Platform(Type, SubType, new Version(major, minor, build, revision));
		}

		public override string ToString()
		{
			StringBuilder nameBuilder = new StringBuilder(Type.ToStringValue());
			if (!string.IsNullOrEmpty(SubType))
			{
					nameBuilder.Append(" (");
					nameBuilder.Append(SubType);
					nameBuilder.Append(")");
			}
			if (Version != null)
			{
				nameBuilder.Append(" ");
				nameBuilder.Append(Version);
			}
			return nameBuilder.ToString();
		}

	}
}
