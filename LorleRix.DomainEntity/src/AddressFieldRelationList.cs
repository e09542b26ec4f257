/*
 * Wraps a list of address field relations together with an ETag and serializes through its own
 * converter. Equality compares the two lists position by position on all four relation values.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity
{
    [JsonConverter(typeof(AddressFieldRelationsListConverter))]
    public class AddressFieldRelationList : IETagObject
    {
        public string ETag { get; set; }
        /// <summary>
        /// Stores the list passed to the constructor by reference, so later changes to that list
        /// show through here.
        /// </summary>
        public IList<AddressFieldRelation> Objects { get; }

        public AddressFieldRelationList(IList<AddressFieldRelation> addressFieldRelations)
        {
            Objects = addressFieldRelations;
        }

        public override bool Equals(object obj)
        {
            var other = obj as AddressFieldRelationList;
            // When obj is not an AddressFieldRelationList, other is null and the left side becomes
            // null, which differs from any Count, so false is returned.
            if (other?.Objects.Count != Objects.Count)
                return false;
            // Order matters, so two lists holding the same relations in a different order compare
            // unequal.
            if (Objects.Where((t, i) =>
                !other.Objects[i].FieldName.Equals(t.FieldName) ||
                !other.Objects[i].EditableForContacts.Equals(t.EditableForContacts) ||
                !other.Objects[i].EditableForOrganisations.Equals(t.EditableForOrganisations) ||
                !other.Objects[i].Synchronized.Equals(t.Synchronized)).Any())
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            return Objects.GetHashCode();
        }
    }
}
