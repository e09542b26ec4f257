using System;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty;
using DorvaLin.Core.DSL.Model;

namespace DorvaLin.Core.Storage.Metadata.Loading.Entities
{
    /// <summary>
    /// This type wraps the raw app json and the parsed CraftyDefinitions (lazy).
    /// It's needed because we sometimes need to store the raw json as well as the parseddefinitions.
    /// </summary>
    public sealed class ParsedCraftyDefinitions : IETagObject
    {
        /// <summary>
        /// Parsing runs only on first access to Definitions and then is reused, so the raw json
        /// stays cheap to hold.
        /// </summary>
        private readonly Lazy<CraftyDefinitions> _definitionsLazy;

        internal CraftyAppsJson Json { get; }
        internal CraftyAppsVersion Version { get;  }
        internal CraftyDefinitions Definitions
        {
            get { return _definitionsLazy.Value; }
        }

        public ParsedCraftyDefinitions(CraftyAppsJson craftyAppsJson, CraftyAppsVersion craftyAppsVersion, Func<CraftyDefinitions> definitionsFunc)
        {
            this.Json = craftyAppsJson;
            this.Version = craftyAppsVersion;
            _definitionsLazy = new Lazy<CraftyDefinitions>(definitionsFunc);
        }

        /// <summary>
        /// The etag always comes from the raw json, so writes are ignored to keep both from
        /// drifting apart.
        /// </summary>
        public string ETag
        {
            get { return Json.ETag; }
            set {  /* noop */ }
        }
    }
}
