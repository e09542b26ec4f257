using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.OpenSync.Database.Serialization
{   
    public sealed class CreateDataObjectForSyncContractResolver : DefaultContractResolver
    {
        protected override JsonConverter ResolveContractConverter(System.Type objectType)
        {
            // Same as the saving resolver, but it picks the converter that also writes GGUID, for
            // records being created.
            return objectType == typeof(SavingDataObject)
                ? new CreateDataObjectForSyncConverter()
                : base.ResolveContractConverter(objectType);
        }
    }
}
