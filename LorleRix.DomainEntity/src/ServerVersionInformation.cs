/*
 * Server version built from nullable parts, with IsValid recording whether all three required
 * parts were present.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using LorleRix.DomainEntity.Converters;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace LorleRix.DomainEntity
{
    [JsonConverter(typeof(ServerVersionInformationConverter))]
    [PublicAPI]
    public class ServerVersionInformation : IETagObject
    {
        public Version Version { get; }

        public bool IsValid { get; }

        public string ETag { get; set; }
        
        public ServerVersionInformation(int? productVersion, int? major, int? minor, int build = 0)
        {
            Version = new Version(productVersion ?? 0, major ?? 0, minor ?? 0, build);
            IsValid = IsServerVersionIformationValid(productVersion, major, minor);
        }

        private bool IsServerVersionIformationValid(int? productVersion, int? major, int? minor)
        {
            return productVersion.HasValue && major.HasValue && minor.HasValue;
        }

        public override string ToString()
        {
            return $"{nameof(ServerVersionInformation)}: {nameof(Version)}: {Version}, {nameof(IsValid)}: {IsValid}";
        }
    }
}
