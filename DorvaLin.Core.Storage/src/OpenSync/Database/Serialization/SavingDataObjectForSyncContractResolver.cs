using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.OpenSync.Database.Serialization
{   
    public sealed class SavingDataObjectForSyncContractResolver : DefaultContractResolver
    {
        protected override JsonConverter ResolveContractConverter(System.Type objectType)
        {
            // Only SavingDataObject gets the sync upload format; all other types serialize by
            // default.
            return objectType == typeof(SavingDataObject)
                ? new SavingDataObjectForSyncConverter()
                : base.ResolveContractConverter(objectType);
        }
    }
}
