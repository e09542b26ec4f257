using Newtonsoft.Json.Linq;

namespace DorvaLin.Core.DSL.Model.Widget.Attribute
{
    /// <summary>
    /// What a property factory may need beyond the raw value: the app the widget belongs to and
    /// the widget's whole JSON object.
    /// </summary>
    public class WidgetPropertyExtendedParameters
    {
        public string InAppId { get; }

        public JObject WidgetJObject { get; }

        public WidgetPropertyExtendedParameters(string inAppId, JObject widgetJObject)
        {
            InAppId = inAppId;
            WidgetJObject = widgetJObject;
        }
    }
}
