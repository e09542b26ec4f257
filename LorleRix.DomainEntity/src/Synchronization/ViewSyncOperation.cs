/*
 * Sync operation carrying a view object, which serializes to JSON under the name view.
 */
using Newtonsoft.Json;

namespace LorleRix.DomainEntity.Synchronization
{
    public sealed class ViewSyncOperation : Operation.SyncOperationBase
    {
        [JsonProperty(PropertyName = "view")]
        public IViewObject ViewObject { get; set; }
    }
}
