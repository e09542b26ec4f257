/*
 * Navigation parameters for opening a record together with a list of records, using the
 * "smartdesign.base.OpenRecordWithList" intent when the request gives none.
 */
using Newtonsoft.Json.Linq;using System;
using System.Linq;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.WebApp.Navigation
{
    public class WebAppRecordsNavigationParams : WebAppNavigationParams
    {
        public ObjectTypeName ObjectTypeName { get; }

        public GUID[] Gguids { get; }

        public GUID SelectedGguid { get; }

        public WebAppRecordsNavigationParams(
            string intentId,
            bool openInNewTab,
            JObject paramsJObject)
            : base(
                string.IsNullOrEmpty(intentId) ? "smartdesign.base.OpenRecordWithList" : intentId,
                openInNewTab)
        {
            this.ObjectTypeName = paramsJObject["objectType"]?.Value<string>();
            // Only string entries of "gguids" are kept, so ["a", 5, null] yields one GUID; a
            // missing key leaves Gguids null, not empty.
            this.Gguids = paramsJObject["gguids"]
                ?.Where(token => token.Type == JTokenType.String)
                .Select(token => (GUID)token.Value<string>())
                .ToArray();
            this.SelectedGguid = paramsJObject["selectedGguid"]?.Value<string>();
        }
    }
}
