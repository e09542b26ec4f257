/*
 * Supplies a fixed default role for five object types from a static table. Each entry pairs a role
 * name with its description.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity
{
    public class OpenDefaultRoleProvider: IDefaultRoleProvider
    {
        /// <summary>
        /// Nothing in this class adds entries, so any type outside these five gets an empty string
        /// from both lookups.
        /// </summary>
        private static readonly IDictionary<ObjectTypeName, KeyValuePair<string, string>> _defaultRoles =
            new Dictionary<ObjectTypeName, KeyValuePair<string, string>>
            {
                { (ObjectTypeName)"APPOINTMENT", new KeyValuePair<string, string>("PARTICIPANT", "Participant") },
                { (ObjectTypeName)"GWPHONECALL", new KeyValuePair<string, string>("PHC_USER", "Caller") },
                { (ObjectTypeName)"GWOPPORTUNITY", new KeyValuePair<string, string>("PERSON_IN_CHARGE", "Person responsible") },
                { (ObjectTypeName)"PROJECT", new KeyValuePair<string, string>("PERSON_IN_CHARGE", "Person responsible") },
                { (ObjectTypeName)"TODO", new KeyValuePair<string, string>("PERSON_IN_CHARGE", "Person responsible") }
            };

        public string GetDefaultRoleName(ObjectTypeName objectTypeName)
        {
            KeyValuePair<string, string> defaultRole;
            // Returns only the role name, for example PHC_USER for GWPHONECALL.
            return _defaultRoles.TryGetValue(objectTypeName, out defaultRole)
                ? defaultRole.Key
                : string.Empty;
        }

        public string GetDefaultRoleWithDescription(ObjectTypeName objectTypeName)
        {
            KeyValuePair<string, string> defaultRole;
            return _defaultRoles.TryGetValue(objectTypeName, out defaultRole)
                ? defaultRole.Key + "|" + defaultRole.Value
                : string.Empty;
        }
    }
}
