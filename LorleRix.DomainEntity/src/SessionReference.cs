/*
 * Identifies a session by user name, tenant, server, port and language, taken from login data or
 * passed directly. Equality ignores case in the four strings and compares the port exactly.
 * GetHashCode uses the same case-insensitive hashing. Every property is settable, so a reference
 * must not change while it is used as a key.
 */
using System;
using VelreRa.Http;

namespace LorleRix.DomainEntity
{
    public class SessionReference : IEquatable<SessionReference>
    {
        public string Username { get; set; }
        public string Tenant { get; set; }
        public string Server { get; set; }
        public int Port { get; set; }
        public string Language { get; set; }
        public SessionReference()
        {
        }

        /// <summary>
        /// loginData, its Credentials and its WebService must all be non-null.
        /// </summary>
        public SessionReference(ILoginData loginData, string language)
        {
            Username = loginData.Credentials.UserName;
            Tenant = loginData.Credentials.Tenant;
            Server = loginData.WebService.Host;
            Port = loginData.WebService.Port;
            Language = language;
        }

        public SessionReference(string username, string tenant, string server, int port, string language)
        {
            Username = username;
            Tenant = tenant;
            Server = server;
            Port = port;
            Language = language;
        }

        /// <summary>
        /// For example, ADMIN on Server1 port 443 equals admin on server1 port 443, but not admin
        /// on server1 port 80.
        /// </summary>
        public bool Equals(SessionReference other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;

            return string.Equals(this.Username, other.Username, StringComparison.OrdinalIgnoreCase) 
                && string.Equals(this.Tenant, other.Tenant, StringComparison.OrdinalIgnoreCase) 
                && string.Equals(this.Server, other.Server, StringComparison.OrdinalIgnoreCase) 
                && this.Port == other.Port
                && string.Equals(this.Language, other.Language, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Requires an exact type match, so a subclass instance never equals a base instance
            // here, even when all values agree.
            if (obj.GetType() != this.GetType())
                return false;
            return Equals((SessionReference)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Hashes strings with the ordinal case-insensitive comparer to stay consistent
                // with Equals. Null strings add 0, and the port is XORed in directly.
                var hashCode = (this.Username != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(this.Username) : 0);
                hashCode = (hashCode * 397) ^ (this.Tenant != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(this.Tenant) : 0);
                hashCode = (hashCode * 397) ^ (this.Server != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(this.Server) : 0);
                hashCode = (hashCode * 397) ^ this.Port;
                hashCode = (hashCode * 397) ^ (this.Language != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(this.Language) : 0);
                return hashCode;
            }
        }
    }
}
