/*
 * Wraps a core aggregated value for the web app interop layer, which serializes it on demand.
 */
using Newtonsoft.Json.Linq;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Aggregation;
using DorvaLin.Core.Framework.WebApp.Interop;

namespace DorvaLin.Core.Framework.WebApp.Data
{
    public class WebAppAggregatedValue : IWebAppInteropSerializable
    {
        private readonly ICoreAggregatedValue _aggregatedValue;

        public WebAppAggregatedValue(ICoreAggregatedValue aggregatedValue)
        {
            _aggregatedValue = aggregatedValue;
        }

        /// <summary>
        /// The value is read through the core accessors and formatted with the aggregated value's
        /// own field definition, so no separate field lookup is needed.
        /// </summary>
        public JToken Serialize() => WebAppField.SerializeFieldValue(CoreObjectValueAccessors.GetAggregatedValue(_aggregatedValue), _aggregatedValue.FieldDefinition);
    }
}
