/*
 * Holds the immutable result of a metadata synchronization: an updated flag, a version, read-only
 * collections of object types, definitions, script bundles, icons, custom widgets and server
 * property names, plus a content hash. Values are set once through the constructor and exposed
 * through get-only properties, and the shared None instance stands for an empty result.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Resources;
using DorvaLin.Core.DSL.Model.Scripting;
using DorvaLin.Core.DSL.Model.Widget.Custom;
using LorleRix.DomainEntity.Crafty;

namespace DorvaLin.Core.Storage.Metadata
{
    public class SynchronizedCraftyDefinitions
    {
        public bool Updated { get; }
        public CraftyAppsVersion Version { get; }
        public IReadOnlyCollection<ObjectType> ReferencedObjectTypes { get; }
        public IReadOnlyCollection<IObjectTypeDefinition> ObjectTypeDefinitions { get; }
        public IReadOnlyCollection<ScriptingBundleDefinition> ScriptBundles { get; }
        public IReadOnlyCollection<CrossCraftyIcon> ReferencedIcons { get; }
        public IReadOnlyCollection<CustomWidgetDefinition> CustomWidgets { get; }
        public IReadOnlyCollection<string> ReferencedServerProperties { get; }
        public string ApiPackageContentHash { get; }

        public SynchronizedCraftyDefinitions(bool updated, CraftyAppsVersion version, IReadOnlyCollection<ObjectType> referencedObjectTypes, IReadOnlyCollection<IObjectTypeDefinition> objectTypeDefinitions, IReadOnlyCollection<ScriptingBundleDefinition> scriptBundles, IReadOnlyCollection<CrossCraftyIcon> referencedIcons, IReadOnlyCollection<CustomWidgetDefinition> customWidgets, IReadOnlyCollection<string> referencedServerProperties, string apiPackageContentHash)
        {
            // Collections are kept as passed rather than copied, so a null argument stays null and
            // later changes to a mutable source collection show through these properties.
            Updated = updated;
            Version = version;
            ReferencedObjectTypes = referencedObjectTypes;
            ObjectTypeDefinitions = objectTypeDefinitions;
            ScriptBundles = scriptBundles; 
            ReferencedIcons = referencedIcons;
            CustomWidgets = customWidgets;
            ReferencedServerProperties = referencedServerProperties;
            ApiPackageContentHash = apiPackageContentHash;
        }

        /// <summary>
        /// Gives each collection an empty array rather than null so callers of None can enumerate
        /// without null checks, while Version stays null and Updated false.
        /// </summary>
        private SynchronizedCraftyDefinitions() : this(false, null, Array.Empty<ObjectType>(), Array.Empty<IObjectTypeDefinition>(), Array.Empty<ScriptingBundleDefinition>(), Array.Empty<CrossCraftyIcon>(), Array.Empty<CustomWidgetDefinition>(), Array.Empty<string>(), string.Empty)
        {
        }

        /// <summary>
        /// Built once when the type initializes and returned on every access; because all
        /// properties are get-only, sharing this one instance is fine.
        /// </summary>
        public static SynchronizedCraftyDefinitions None { get; } = new SynchronizedCraftyDefinitions();
    }
}
