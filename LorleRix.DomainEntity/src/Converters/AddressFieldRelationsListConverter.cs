/*
 * Converts an address field relation list to and from a JSON object holding a single
 * "addressFieldRelations" array. Writing hands the list's objects to the serializer. Reading loads
 * the object and maps each array element's field name and three flags into a new relation.
 */
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.Converters
{
    public class AddressFieldRelationsListConverter : EntityConverter<AddressFieldRelationList>
    {
        protected override void WriteJson(JsonWriter writer, AddressFieldRelationList entity,
            JsonSerializer serializer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("addressFieldRelations");
            serializer.Serialize(writer, entity.Objects);
            writer.WriteEndObject();
        }

        protected override AddressFieldRelationList ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            // Value<bool> gives false for an absent flag key, so an element with only "fieldName"
            // reads as not editable for contacts or organisations and not synchronized.
            var addressFieldRelations =JObject.Load(reader, LoadSettings).Value<JArray>("addressFieldRelations");

            return new AddressFieldRelationList(
                addressFieldRelations.Select(field => new AddressFieldRelation()
                {
                    FieldName = field.Value<string>("fieldName"),
                    EditableForContacts= field.Value<bool>("editableForContacts"),
                    EditableForOrganisations= field.Value<bool>("editableForOrganisations"),
                    Synchronized= field.Value<bool>("synchronized"),
                }).ToList());
        }
    }
}
