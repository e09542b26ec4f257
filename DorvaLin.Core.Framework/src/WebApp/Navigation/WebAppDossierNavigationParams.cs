/*
 * Reads dossier navigation settings from a JSON object that arrives with an intent id. Every
 * property is filled once in the constructor and stays read-only afterwards.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.WebApp.Navigation
{
    public class WebAppDossierNavigationParams : WebAppNavigationParams
    {
        public ObjectTypeName SourceObjectTypeName { get; }

        public GUID           SourceGguid          { get; }

        public ObjectTypeName SelectedObjectTypeName { get; }

        public GUID           SelectedGguid          { get; }

        public ObjectTypeName[] DossierObjectTypeNames { get; }

        /// <summary>
        /// A null or empty intent id falls back to "smartdesign.base.ShowTable". paramsJObject is
        /// indexed directly, so it must not be null.
        /// </summary>
        public WebAppDossierNavigationParams(String intentId, Boolean openInNewTab, JObject paramsJObject) : base(String.IsNullOrEmpty(intentId) ? "smartdesign.base.ShowTable" : intentId,
                                                                                                                  openInNewTab)
        {
            // When a key is missing, the null-conditional read gives null, and that null is what
            // gets converted to the property type.
            SourceObjectTypeName = paramsJObject["sourceObjectType"]?.Value<String>();
            SourceGguid          = paramsJObject["sourceGguid"]?.Value<String>();

            SelectedObjectTypeName = paramsJObject["selectedObjectType"]?.Value<String>();
            SelectedGguid          = paramsJObject["selectedGguid"]?.Value<String>();

            var jTypesToShow = paramsJObject["typesToShow"];

            // Entries that are not strings are skipped, so ["A", 5, "B"] gives two names. If
            // "typesToShow" is absent, the property stays null rather than becoming an empty
            // array.
            DossierObjectTypeNames = jTypesToShow?.Where(token => token.Type == JTokenType.String).Select(token => (ObjectTypeName)token.Value<String>()).ToArray();
        }
    }
}
