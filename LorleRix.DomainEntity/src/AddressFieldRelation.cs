/*
 * Holds one address field's name and three flags: whether contacts may edit it, whether
 * organisations may edit it, and whether it is synchronized. Each is mapped to a camel-case JSON
 * key.
 */
using Newtonsoft.Json;

namespace LorleRix.DomainEntity
{
    public class AddressFieldRelation
    {
        [JsonProperty(PropertyName = "fieldName")]
        public string FieldName { get; set; }

        [JsonProperty(PropertyName = "editableForContacts")]
        public bool EditableForContacts { get; set; }

        [JsonProperty(PropertyName = "editableForOrganisations")]
        public bool EditableForOrganisations { get; set; }

        [JsonProperty(PropertyName = "synchronized")]
        public bool Synchronized { get; set; }
    }
}
