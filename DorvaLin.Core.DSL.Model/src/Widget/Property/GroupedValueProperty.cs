using Newtonsoft.Json.Linq;

namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    /// <summary>
    /// Defines a value for a grouped recordset.
    /// </summary>
    public class GroupedValueProperty : AbstractProperty
    {
        /// <summary>
        /// Defines an aggregation result as a value.
        /// </summary>
        public GroupedAggregationContextItemProperty Aggregation { get; }
        /// <summary>
        /// Defines a script to calculate a value.
        /// </summary>
        public ScriptableProperty<string> Script { get; }

        /// <summary>
        /// Creates an instance of the property with an aggregation.
        /// </summary>
        public static GroupedValueProperty FromAggregation(GroupedAggregationContextItemProperty aggregation)
        {
            return new GroupedValueProperty(aggregation);
        }
        /// <summary>
        /// Creates an instance of the property with a script.
        /// </summary>
        public static GroupedValueProperty FromScript(ScriptableProperty<string> script)
        {
            return new GroupedValueProperty(script);
        }

        /// <summary>
        /// The internal constructors pass null as the raw base value.
        /// </summary>
        internal GroupedValueProperty(GroupedAggregationContextItemProperty aggregation) : base(null)
        {
            Aggregation = aggregation;
        }

        internal GroupedValueProperty(ScriptableProperty<string> script) : base(null)
        {
            Script = script;
        }

        /// <summary>
        /// At most one of Aggregation and Script is set. A string names the aggregation.
        /// </summary>
        public GroupedValueProperty(object value) : base(value)
        {
            if (value is string stringValue)
            {
                Aggregation = new GroupedAggregationContextItemProperty(stringValue);
            }
            else if (value is JObject objectValue)
            {
                var type = objectValue.Value<string>("type");
                // The type must match exactly, so "Script" or a missing type sets neither.
                switch (type)
                {
                    case "aggregation":
                        // The aggregation name comes from "value", not from the object itself.
                        Aggregation = new GroupedAggregationContextItemProperty(objectValue.Value<string>("value"));
                        break;
                    case "script":
                        // The JObject overload is chosen, so the whole object is parsed as a
                        // script.
                        Script = new ScriptableProperty<string>(objectValue);
                        break;
                }
            }
        }
    }
}
