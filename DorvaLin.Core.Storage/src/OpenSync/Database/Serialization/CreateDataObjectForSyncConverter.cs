using Newtonsoft.Json;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.OpenSync.Database.Serialization
{
    public class CreateDataObjectForSyncConverter : SavingDataObjectForSyncConverter
    {
        /// <summary>
        /// Writes only GGUID as the additional field, so the server receives the client-chosen
        /// identifier of the new record.
        /// </summary>
        protected override void SerializeAdditionalFields(JsonWriter writer, SavingDataObject dataObject, JsonSerializer serializer)
        {
            writer.WritePropertyName("GGUID");
            writer.WriteValue(dataObject.GGUID);
        }
    }
}
