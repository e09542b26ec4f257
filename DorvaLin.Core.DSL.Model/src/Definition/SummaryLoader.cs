using Newtonsoft.Json.Linq;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Property;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.Model.Definition
{
    /// <summary>
    /// Reads a record summary: <code>{ "caption": "FIELD", "description": "FIELD", "icon": "FIELD", "strict": true }</code>
    /// where each of caption, description and icon is a field name or a script object.
    /// </summary>
    internal static class SummaryLoader
    {
        public static SummaryDefinition Load(JObject summaryJson)
        {
            if (summaryJson == null)
            {
                return null;
            }

            return new SummaryDefinition(
                LoadField(summaryJson["caption"]),
                LoadField(summaryJson["description"]),
                LoadField(summaryJson["icon"]),
                summaryJson.Value<bool?>("strict") ?? false);
        }

        private static ScriptableProperty<FieldName> LoadField(JToken fieldJson)
        {
            switch (fieldJson)
            {
                case JObject scriptJson:
                    return new ScriptableProperty<FieldName>(scriptJson);
                case JValue fieldName when fieldName.Type == JTokenType.String && !string.IsNullOrEmpty(fieldName.Value<string>()):
                    return new ScriptableProperty<FieldName>((FieldName) fieldName.Value<string>());
                default:
                    return null;
            }
        }
    }
}
