/*
 * An action carrying an id, a parent contribution point id and context match entries that say
 * where it applies. The JSON constructor reads "parentContributionPointId" and a "context" field,
 * which may be one object or an array of objects. The JSON constructor never sets Id; only
 * subclasses and the protected constructor do.
 */
using System.Linq;
using Newtonsoft.Json.Linq;

namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    public class HeaderActionProperty : ActionProperty
    {
        public string Id { get; protected set; }
        public string ParentContributionPointId { get; set; }
        public ContextMatchProperties Context { get; internal set; }

        public HeaderActionProperty(JObject headerActionJson) : base(headerActionJson)
        {
            // A null JObject lets subclasses such as GroupProperty build their state without JSON.
            if (headerActionJson == null)
            {
                return;
            }

            ParentContributionPointId = headerActionJson.Value<string>("parentContributionPointId");
            // A missing "context" field leaves Context null rather than empty.
            if (headerActionJson["context"] is JToken contextToken)
            {
                ReadContext(contextToken);
            }
        }

        private void ReadContext(JToken contextToken)
        {
            // Token types other than array or object are ignored and also leave Context null.
            if (contextToken.Type == JTokenType.Array)
            {
                // Non-object items in the array are skipped.
                Context = new ContextMatchProperties(contextToken.OfType<JObject>().Select(CreateContextProperty));
            }
            else if(contextToken.Type == JTokenType.Object)
            {
                Context = new ContextMatchProperties(new[] { CreateContextProperty((JObject)contextToken) });
            }
        }

        protected HeaderActionProperty(string id, string parentContributionPointId, ContextMatchProperties context) : base(null)
        {
            Id = id;
            ParentContributionPointId = parentContributionPointId;
            Context = context;
        }

        private ContextMatchProperty CreateContextProperty(JObject contextPropertyJObject)
        {
            return new ContextMatchProperty(contextPropertyJObject);
        }
    }
}
