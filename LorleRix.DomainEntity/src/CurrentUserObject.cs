/*
 * Extends a user with an ETag, a set of privileged operation names and a set of licensed module
 * names. The Allow flags are computed by looking up fixed operation names in the privileged set,
 * so they change only when that set changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity
{
    [JsonConverter(typeof(CurrentUserConverter))]
    public class CurrentUserObject : UserObject, IETagObject
    {
        public string ETag { get; set; }
        public ISet<string> PrivilegedOperations { get; }
        public ISet<string> LicensedModules { get; }
        public bool AllowMobileAppsOffline { get { return PrivilegedOperations.Contains("ALLOWMOBILEAPPSOFFLINE"); } }
        public bool AllowMobileApps { get { return PrivilegedOperations.Contains("ALLOWMOBILEAPPS"); } }
        public bool AllowAutoLogin { get { return PrivilegedOperations.Contains("ALLOWAUTOLOGIN"); } }
        /// <summary>
        /// The privileged set uses the default ordinal string comparer, so the lookup is
        /// case-sensitive and "import" would not match.
        /// </summary>
        public bool AllowContactsImport { get { return PrivilegedOperations.Contains("Import"); } }

        public string PreferredCountry { get; set; }
        public string TimeZone { get; set; }

        public CurrentUserObject(IEnumerable<string> privilegedOperations, IEnumerable<string> licensedModules = null)
        {
            PrivilegedOperations = new HashSet<string>(privilegedOperations ?? Enumerable.Empty<string>());
            // Null inputs become empty sets. License names are matched through
            // LicenseNameEqualityComparer, while operation names use plain ordinal matching.
            LicensedModules = new HashSet<string>(licensedModules ?? Enumerable.Empty<string>(), LicenseNameEqualityComparer.Default);
        }
        public override bool Equals(object obj)
        {
            var other = obj as CurrentUserObject;
            if(other == null)
                return false;
            
            // Only the two mobile-app flags are added to the base comparison. Auto-login, import,
            // modules, country and time zone are ignored.
            return base.Equals(obj) &&
                   other.AllowMobileAppsOffline.Equals(AllowMobileAppsOffline) &&
                   other.AllowMobileApps.Equals(AllowMobileApps);
        }

        public override int GetHashCode()
        {
            // Combines the base hash times 397 with the two flags and the email address hash.
            return base.GetHashCode() * 397 ^
                   AllowMobileAppsOffline.GetHashCode() ^
                   AllowMobileApps.GetHashCode() ^
                   EmailAddress.GetHashCode();
        }
    }
}
