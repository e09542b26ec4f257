/*
 * Holds an extension form id and the context match entries that decide where it applies. A raw
 * value sets the id only when it is a string and leaves Context null. The explicit constructor
 * takes both values as given. The JObject constructor reads the "extension" and "context" fields.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    public class ExtensionProperty : AbstractProperty
    {
        public string ExtensionFormId { get; }
        public ContextMatchProperties Context { get; }

        public ExtensionProperty(object value) : base(value)
        {
            if (value is string stringValue)
            {
                ExtensionFormId = stringValue;
            }
        }

        public ExtensionProperty(string extensionFormId, ContextMatchProperties contextMatchProperties) : base(null)
        {
            ExtensionFormId = extensionFormId;
            Context = contextMatchProperties;
        }

        public ExtensionProperty(JObject extensionJObject) : base(extensionJObject)
        {
            // A missing "extension" field gives an empty id, not null.
            ExtensionFormId = extensionJObject.Value<string>("extension") ?? string.Empty;
            var contextMatchesJArray = extensionJObject.Value<JArray>("context");
            // ReadContextMatchProperties is a lazy iterator, but ContextMatchProperties copies it
            // into a list, so all entries are parsed here. A missing "context" array gives an
            // empty collection.
            Context = new ContextMatchProperties(ReadContextMatchProperties(contextMatchesJArray));
        }

        private IEnumerable<ContextMatchProperty> ReadContextMatchProperties(JArray contextMatchesJArray)
        {
            if (contextMatchesJArray != null)
            {
                // Array items that are not JSON objects are skipped silently.
                foreach (var contextMatchJObject in contextMatchesJArray.OfType<JObject>())
                {
                    yield return new ContextMatchProperty(contextMatchJObject);
                }
            }
        }
    }
}
