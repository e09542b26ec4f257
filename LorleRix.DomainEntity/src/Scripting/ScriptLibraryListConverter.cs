/*
 * Converts a list of script libraries to and from a JSON array of objects with name and content.
 * Writing emits every library, and reading keeps only the entries that have both.
 */
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity.Scripting
{
    /// <summary>
    /// JSON of a script bundle read as libraries: [{"name", "content"}, ...]. Entries without name
    /// or content are skipped.
    /// </summary>
    public class ScriptLibraryListConverter : EntityConverter<ScriptLibraryList>
    {
        protected override void WriteJson(JsonWriter writer, ScriptLibraryList entity, JsonSerializer serializer)
        {
            writer.WriteStartArray();
            foreach (var scriptLibrary in entity)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("name");
                writer.WriteValue(scriptLibrary.Name);
                writer.WritePropertyName("content");
                writer.WriteValue(scriptLibrary.Content);
                writer.WriteEndObject();
            }
            writer.WriteEndArray();
        }

        protected override ScriptLibraryList ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            var rootToken = JToken.Load(reader, LoadSettings);
            // A root that is not an array reads as empty, and non-object items are skipped. A
            // missing name or content reads as null and is filtered out, so
            // [{"name":"a","content":""},5,{"name":"b","content":"x"}] yields only b.
            var libraries = (rootToken as JArray ?? new JArray())
                .OfType<JObject>()
                .Select(item => new ScriptLibrary(item.Value<string>("name"), item.Value<string>("content")))
                .Where(library => !string.IsNullOrEmpty(library.Name) && !string.IsNullOrEmpty(library.Content));
            return new ScriptLibraryList(libraries);
        }
    }
}
