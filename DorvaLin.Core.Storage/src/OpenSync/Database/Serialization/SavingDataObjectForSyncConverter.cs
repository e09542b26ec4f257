using Newtonsoft.Json;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Converters;

namespace DorvaLin.Core.Storage.OpenSync.Database.Serialization
{
    public class SavingDataObjectForSyncConverter : SavingDataObjectConverter
    {
        /// <summary>
        /// IsFavorite is sent only when it is dirty, so an unchanged favorite flag is not sent
        /// back.
        /// </summary>
        protected override void SerializeAdditionalInformation(JsonWriter writer, SavingDataObject dataObject, JsonSerializer serializer)
        {
            writer.WritePropertyName("Guid");
            writer.WriteValue(dataObject.GGUID);
            writer.WritePropertyName("ObjectType");
            writer.WriteValue((string)dataObject.ObjectTypeName);
            if (dataObject.IsFavoriteDirty)
            {
                writer.WritePropertyName("IsFavorite");
                writer.WriteValue(dataObject.IsFavorite);
            }
            if (dataObject.MaxJournalId != null)
            {
                writer.WritePropertyName("MaxJournalId");
                writer.WriteValue(dataObject.MaxJournalId);
            }
        }
    }
}
