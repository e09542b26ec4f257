using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.OpenSync.Database.Serialization
{
    public class DataObjectContentContractResolver : DefaultContractResolver
    {
        protected override JsonConverter ResolveContractConverter(System.Type objectType)
        {
            // Both DataObject and SavingDataObject are written in the stored content form; every
            // other type falls back to the default contract.
            return (objectType == typeof(DataObject) || objectType == typeof(SavingDataObject))
                ? new DataObjectContentConverter()
                : base.ResolveContractConverter(objectType);
        }
    }
}
