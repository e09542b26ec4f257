using Newtonsoft.Json.Linq;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Aggregation;
using DorvaLin.Core.Framework.WebApp.Interop;

namespace DorvaLin.Core.Framework.WebApp.Data
{
    /// <summary>
    /// Provides a pair of a grouping value and an aggregation result
    /// for an aggregation computed with group by.
    /// </summary>
    public class WebAppGroupedAggregatedValue : IWebAppInteropSerializable
    {
        private readonly ICoreGroupedAggregatedValue _aggregatedValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebAppGroupedAggregatedValue"/> class.
        /// </summary>
        /// <param name="aggregatedValue">A core grouped aggregated value which this instance provides.</param>
        public WebAppGroupedAggregatedValue(ICoreGroupedAggregatedValue aggregatedValue)
        {
            _aggregatedValue = aggregatedValue;
        }

        /// <summary>
        /// Serializes an instance of this class into a <see cref="JToken"/>
        /// which can be passed on the WebApp messaging infrastructure.
        /// </summary>
        /// <returns>An instance of <see cref="JToken"/> created by the serialization.</returns>
        public JToken Serialize()
        {
            // The aggregated value is always written, even when null, while the group value is
            // written only when present.
            var aggregatedValue = CoreObjectValueAccessors.GetAggregatedValue(_aggregatedValue);
            var serialization = new JObject()
            {
                { "aggregatedValue", WebAppField.SerializeFieldValue(aggregatedValue, _aggregatedValue.FieldDefinition) }
            };

            var groupValue = CoreObjectValueAccessors.GetGroupValue(_aggregatedValue);
            if (groupValue != null)
            {
                // The group value is serialized with the group field's definition, not the
                // aggregated field's definition.
                serialization["groupValue"] = WebAppField.SerializeFieldValue(groupValue, _aggregatedValue.GroupFieldDefinition);
            }

            return serialization;
        }
    }
}
