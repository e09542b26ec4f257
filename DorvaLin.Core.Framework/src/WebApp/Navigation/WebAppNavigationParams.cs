/*
 * Turns a JSON string from the web app into one of four navigation parameter subclasses, chosen by
 * its "type" field. Create returns null for empty or malformed JSON instead of throwing. Construct
 * then reads the shared intent and new-tab fields and passes the whole object on, so each subclass
 * reads its own keys.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DorvaLin.Core.Framework.WebApp.Navigation
{
    public abstract class WebAppNavigationParams
    {
        public string IntentId { get; }

        public bool OpenInNewTab { get; }

        protected WebAppNavigationParams(string intentId, bool openInNewTab)
        {
            this.IntentId = intentId;
            this.OpenInNewTab = openInNewTab;
        }

        public static WebAppNavigationParams Create(string paramsJson)
        {
            if (string.IsNullOrEmpty(paramsJson))
            {
                return null;
            }

            JObject paramsJObject;

            try
            {
                paramsJObject = JObject.Parse(paramsJson);
            }
            catch (JsonReaderException)
            {
                return null;
            }

            return Construct(paramsJObject);
        }

        private static WebAppNavigationParams Construct(JObject paramsJObject)
        {
            string type = paramsJObject["type"]?.Value<string>();
            string intentId = paramsJObject["intent"]?.Value<string>();
            // A missing "newTab" key gives false, so {"type":"simple"} yields simple params with a
            // null intent and OpenInNewTab false.
            bool openInNewTab = paramsJObject["newTab"]?.Value<bool>() ?? false;

            switch (type)
            {
                case "simple":
                    return new WebAppSimpleNavigationParams(intentId, openInNewTab);
                case "dossier":
                    return new WebAppDossierNavigationParams(intentId, openInNewTab, paramsJObject);
                case "record":
                    return new WebAppRecordNavigationParams(intentId, openInNewTab, paramsJObject);
                case "records":
                    return new WebAppRecordsNavigationParams(intentId, openInNewTab, paramsJObject);
                // An unknown or missing type also yields null, so callers see the same null for
                // every way parsing fails.
                default:
                    return null;
            }
        }
    }
}
