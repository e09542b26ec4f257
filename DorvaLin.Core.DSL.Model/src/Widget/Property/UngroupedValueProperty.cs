using Newtonsoft.Json.Linq;

namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    /// <summary>
    /// A single value for a widget: a field, an aggregation or a script.
    /// A string names a field; an object reads its "type": "field", "aggregation" or "script".
    /// At most one of Field, Aggregation and Script is set.
    /// </summary>
    public class UngroupedValueProperty : AbstractProperty
    {
        public FieldProperty Field { get; }
        public UngroupedAggregationContextItemProperty Aggregation { get; }
        public ScriptableProperty<string> Script { get; }

        public UngroupedValueProperty(object value) : base(value)
        {
            if (value is string stringValue)
            {
                Field = new FieldProperty(stringValue);
            }
            else if (value is JObject objectValue)
            {
                switch (objectValue.Value<string>("type"))
                {
                    case "field":
                        Field = new FieldProperty(objectValue.Value<string>("value"));
                        break;
                    case "aggregation":
                        Aggregation = new UngroupedAggregationContextItemProperty(objectValue.Value<string>("value"));
                        break;
                    case "script":
                        Script = new ScriptableProperty<string>(objectValue);
                        break;
                    case "text":
                        Script = new ScriptableProperty<string>((object)objectValue.Value<string>("value"));
                        break;
                }
            }
        }
    }
}
