/*
 * Exposes an ungrouped aggregation context item to the web app and reports Grouped as false. Its
 * "get" method awaits the item's aggregation and returns it wrapped for interop.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.WebApp.Data;
using DorvaLin.Core.Framework.WebApp.Interop;
using DorvaLin.Core.Framework.WebApp.Interop.Events;

namespace DorvaLin.Core.Framework.WebApp.Context.Items
{
    public class WebAppUngroupedAggregationContextItem : WebAppAggregationContextItem<IContextItemWithUngroupedAggregation>
    {
        public override bool Grouped => false;

        public WebAppUngroupedAggregationContextItem(
            IWebAppInteropEventFactory webAppInteropEventFactory,
            string name,
            IContextItemWithUngroupedAggregation contextItem)
            : base(webAppInteropEventFactory, name, contextItem)
        {
        }

        [WebAppInteropObjectMethod("get")]
        public async Task<object> GetAsync()
        {
            // ConfigureAwait(false) lets the rest of the method run without returning to the
            // caller's synchronization context.
            var aggregation = await ContextItem.AggregateUngroupedAsync()
                .ConfigureAwait(false);
            // A null aggregation result throws here instead of reaching the interop layer.
            if (aggregation == null)
                throw new Exception("Aggregation returned invalid result.");

            return new WebAppAggregatedValue(aggregation.Value);
        }
    }
}
