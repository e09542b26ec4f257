/*
 * Sync operation carrying a view object under the JSON name "view".
 */
using JetBrains.Annotations;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity.Synchronization.Operation
{
    public sealed class ViewSyncOperation : SyncOperationBase
    {
        [JsonProperty(PropertyName = "view")]
        public IViewObject ViewObject { get; set; }
    }
}
