/*
 * Holds one authentication session as read from JSON. Only Id is set through the constructor;
 * AuthSessionInfoConverter fills every other property through the internal setters.
 */
namespace LorleRix.DomainEntity.Auth
{
    using System;
    using System.Collections.Generic;

    using Newtonsoft.Json;

    using LorleRix.DomainEntity.Converters.Auth;

    [JsonConverter(typeof(AuthSessionInfoConverter))]
    public class AuthSessionInfo
    {
        public string Id { get; }

        public string[] Scopes { get; internal set; }

        public string ClientDisplayName { get; internal set; }

        public bool CurrentSession { get; internal set; }

        public DateTime FirstAccess { get; internal set; }

        public DateTime LastRefresh { get; internal set; }

        public bool Expired { get; internal set; }

        /// <summary>
        /// Unlike FirstAccess and LastRefresh, this stays null when the JSON has no expires date;
        /// the converter gives those two DateTime's default instead.
        /// </summary>
        public DateTime? Expires { get; internal set; }

        public IReadOnlyDictionary<string, string> Metadata { get; internal set; }

        public string ExternalProvider { get; internal set; }

        public AuthSessionInfo(string id)
        {
            this.Id = id;
        }
    }
}
