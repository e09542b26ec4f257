/*
 * Navigation parameters for opening a single record, read from the "objectType", "gguid",
 * "editMode" and "inOverlay" keys of the parsed request.
 */
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.WebApp.Navigation
{
    public class WebAppRecordNavigationParams : WebAppNavigationParams
    {
        public ObjectTypeName ObjectTypeName { get; }

        public GUID Gguid { get; }

        public bool EditMode { get; }

        public bool InOverlay { get; }

        public WebAppRecordNavigationParams(
            string intentId,
            bool openInNewTab,
            JObject paramsJObject)
            : base(intentId, openInNewTab)
        {
            this.ObjectTypeName = paramsJObject["objectType"]?.Value<string>();
            this.Gguid = paramsJObject["gguid"]?.Value<string>();
            // Absent flags default to false, while absent type name or gguid keys pass null on to
            // the conversion.
            this.EditMode = paramsJObject["editMode"]?.Value<bool>() ?? false;
            this.InOverlay = paramsJObject["inOverlay"]?.Value<bool>() ?? false;
        }
    }
}
