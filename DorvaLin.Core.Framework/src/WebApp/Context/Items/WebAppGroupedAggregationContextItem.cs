/*
 * Exposes a grouped aggregation to web app interop callers through a single get method, and
 * reports Grouped as true. GetAsync awaits the context item's grouped aggregation and lists its
 * groups with no listing options. It then wraps each group in WebAppGroupedAggregatedValue and
 * returns them as an array.
 */
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data.Aggregation;
using DorvaLin.Core.Framework.WebApp.Context.Items;
using DorvaLin.Core.Framework.WebApp.Data;
using DorvaLin.Core.Framework.WebApp.Interop.Events;
using DorvaLin.Core.Framework.WebApp.Interop;

namespace DorvaLin.Core.Framework.WebApp.Context.Items
{
    public class WebAppGroupedAggregationContextItem : WebAppAggregationContextItem<IContextItemWithGroupedAggregation>
    {
        public override bool Grouped => true;

        public WebAppGroupedAggregationContextItem(
            IWebAppInteropEventFactory webAppInteropEventFactory,
            string name,
            IContextItemWithGroupedAggregation contextItem) : base(webAppInteropEventFactory, name, contextItem)
        {
        }

        #region Web App Methods

        [WebAppInteropObjectMethod("get")]
        public async Task<object> GetAsync()
        {
            ICoreGroupedAggregation aggregation = await ContextItem.AggregateGroupedAsync();
            if (aggregation == null)
            {
                // Because the method is async, this exception reaches the interop caller as a
                // faulted task.
                throw new System.Exception("Aggregation returned invalid result.");
            }

            // ToArray materializes the groups here, so the returned value is not a deferred query
            // over the aggregation.
            return aggregation.GetGroups(CoreGroupedAggregationListingOptions.None).Select(CreateGroupedValue).ToArray();
        }

        #endregion

        /// <summary>
        /// Used as the Select projection in GetAsync; each group value maps to one wrapper.
        /// </summary>
        private WebAppGroupedAggregatedValue CreateGroupedValue(ICoreGroupedAggregatedValue value)
        {
            return new WebAppGroupedAggregatedValue(value);
        }
    }
}
