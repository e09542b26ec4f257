using Newtonsoft.Json;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Converters;

namespace DorvaLin.Core.Storage.OpenSync.Database.Serialization
{
    public class DataObjectContentConverter : DataObjectConverter
    {
        protected override void SerializeAdditionalFields(JsonWriter writer, IDataObject dataObject, JsonSerializer serializer)
        {
            base.SerializeAdditionalFields(writer, dataObject, serializer);
            // These fields come after the base fields, so the stored JSON keeps favorite,
            // writability and ETag next to the record content.
            writer.WritePropertyName("isFavorite");
            writer.WriteValue(dataObject.IsFavorite);
            writer.WritePropertyName("writable");
            writer.WriteValue(dataObject.Writable);
            writer.WritePropertyName("ETAG");
            writer.WriteValue(dataObject.ETag);
            // maxJournalId is written only when it has a value, so records without one carry no
            // such property.
            if (dataObject.MaxJournalId != null)
            {
                writer.WritePropertyName("maxJournalId");
                writer.WriteValue(dataObject.MaxJournalId.Value);
            }
        }
    }
}
