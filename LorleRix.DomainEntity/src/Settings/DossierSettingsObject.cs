/*
 * Holds the object types available for dossiers and a mixed-list mapping for each object type,
 * along with an ETag. It uses DossierSettingsObjectConverter for JSON.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity.Settings
{
    [JsonConverter(typeof(DossierSettingsObjectConverter))]
    public class DossierSettingsObject : IETagObject
    {
        public const string MetaDataType = "DossierSettings";

        public string ETag { get; set; }

        /// <summary>
        /// Both collections start out empty, so readers get an empty result and not null unless
        /// assembly code assigns null.
        /// </summary>
        public IReadOnlyCollection<ObjectTypeName> AvailableObjectTypes { get; internal set; } = Array.Empty<ObjectTypeName>();

        public IReadOnlyDictionary<ObjectTypeName, MixedListMapping> MixedListMappings { get; internal set; } = new Dictionary<ObjectTypeName, MixedListMapping>();
    }
}
