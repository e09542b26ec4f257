/*
 * Converts a script bundle to and from a JSON array of objects with "name", "content" and an
 * optional "imports" array. Writing enumerates the bundle itself, treats a null bundle as empty,
 * and emits imports only when a script has some. Reading skips elements that are not objects or
 * that lack a name or content. It returns an empty bundle when loading the array raises a
 * JsonReaderException.
 */
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity.Crafty.Scripting
{
    // ReSharper disable once UnusedMember.Global
    public class CraftyScriptBundleConverter : EntityConverter<CraftyScriptBundle>
    {
        #region Overrides of EntityConverter<CraftyScriptBundle>
        
        protected override void WriteJson(JsonWriter writer, CraftyScriptBundle entity, JsonSerializer serializer)
        {
            // The bundle is itself the script sequence, so a null bundle writes "[]".
            var scripts = entity ?? Enumerable.Empty<CraftyScript>();
            writer.WriteStartArray();
            foreach (var script in scripts)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("name");
                writer.WriteValue(script.Name);
                writer.WritePropertyName("content");
                writer.WriteValue(script.Content);
                WriteImports(writer, script);
                writer.WriteEndObject();
            }
            writer.WriteEndArray();
        }

        private void WriteImports(JsonWriter writer, CraftyScript script)
        {
            // A script with null or no imports gets no "imports" property at all; ReadScriptModule
            // reads a missing key as an empty list.
            if (script?.Imports == null || !script.Imports.Any())
            {
                return;
            }
            writer.WritePropertyName("imports");
            writer.WriteStartArray();
            foreach (var import in script.Imports)
            {
                writer.WriteValue(import);
            }
            writer.WriteEndArray();

        }

        protected override CraftyScriptBundle ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            try
            {
                // JArray.Load throws JsonReaderException when the reader is not at an array start,
                // so input such as a JSON object leads to the empty bundle in the catch below.
                var bundle = JArray.Load(reader, LoadSettings).Select(ReadScriptModule).Where(scriptModule => scriptModule != null);
                return new CraftyScriptBundle(bundle);
            }
            catch (JsonReaderException)
            {
                return new CraftyScriptBundle(Enumerable.Empty<CraftyScript>());
            }
        }

        private CraftyScript ReadScriptModule(JToken jToken)
        {
            var scriptJson = jToken as JObject;
            if (scriptJson == null)
            {
                return null;
            }

            var name = scriptJson["name"]?.Value<string>();
            var content = scriptJson["content"]?.Value<string>();
            // Null or empty import entries are dropped; a missing "imports" key gives an empty
            // sequence.
            var imports = scriptJson["imports"]?.Select(import => import.Value<string>()).Where(import => !string.IsNullOrEmpty(import)) ?? Enumerable.Empty<string>();
            // Imports are gathered first, but a script missing its name or content is discarded
            // whatever its imports are.
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(content))
            {
                return null;
            }
            return new CraftyScript(name, content, imports.ToList());
        }

        #endregion
    }
}
