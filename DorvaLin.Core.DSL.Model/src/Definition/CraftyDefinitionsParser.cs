/*
 * Builds one CraftyDefinitions from all apps json documents. The definition parser first turns the
 * list into a DefinitionCollection, whose parts are copied over one by one together with the given
 * version. The icons of apps, commands and object types are then gathered into one list. The
 * public constructor wires that parser from a query loader that uses the session and a widget
 * loader; the private one takes a ready parser.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model.Resources;
using LorleRix.DomainEntity.Crafty;

namespace DorvaLin.Core.DSL.Model.Definition
{
    /// <summary>
    /// Parses the app definitions of all apps json documents into one CraftyDefinitions. Failures
    /// surface as the DslParseException of the definition parser.
    /// </summary>
    public sealed class CraftyDefinitionsParser : ICraftyDefinitionsParser
    {
        private readonly IDefinitionJsonParser _definitionJsonParser;

        public CraftyDefinitionsParser(ISession session)
            : this(new DefinitionJsonParser(new DefinitionLoaderFactory(new QueryLoader(session), new WidgetLoader(new WidgetDefinitionFactory()))))
        {
        }

        private CraftyDefinitionsParser(IDefinitionJsonParser definitionJsonParser)
        {
            _definitionJsonParser = definitionJsonParser;
        }

        public CraftyDefinitions Parse(IReadOnlyCollection<CraftyAppsJson> craftyAppsJsons, CraftyAppsVersion craftyAppsVersion)
        {
            // ToList on a null collection throws ArgumentNullException, so callers must pass at
            // least an empty collection.
            var definitionCollection = _definitionJsonParser.Parse(craftyAppsJsons.ToList());

            return new CraftyDefinitions
            {
                ETag = definitionCollection.ETag,
                InApps = definitionCollection.InApps,
                Commands = definitionCollection.Commands,
                Intents = definitionCollection.Intents,
                CustomWidgets = definitionCollection.CustomWidgets,
                Configuration = definitionCollection.Configuration,
                Customization = definitionCollection.Customization,
                WebApi = definitionCollection.WebApi,
                AppNetwork = definitionCollection.AppNetwork,
                Scripting = definitionCollection.Scripting,
                ObjectTypeDefinitions = definitionCollection.ObjectTypeDefinitions,
                ReferencedObjectTypes = definitionCollection.ReferencedObjectTypes,
                ReferencedIcons = CollectIcons(definitionCollection),
                Version = craftyAppsVersion
            };
        }

        private static IReadOnlyCollection<CrossCraftyIcon> CollectIcons(DefinitionCollection definitionCollection)
        {
            // Each object type contributes three slots, its record, view and link-with icon, and
            // any of them may be null; the filter below removes those.
            var objectTypeIcons = definitionCollection.ObjectTypeDefinitions.Values
                .Select(objectTypeDefinition => objectTypeDefinition.Icons)
                .SelectMany(icons => new[] { icons.RecordIcon, icons.ViewIcon, icons.LinkWithIcon });

            // Null icons and icons with a null or empty hash are dropped. For example, 2 apps, 3
            // commands and 1 object type give 2 + 3 + 3 = 8 candidates before filtering. Distinct
            // relies on CrossCraftyIcon's own equality, so duplicates collapse only as far as that
            // type's Equals allows.
            return definitionCollection.InApps.Values.Select(inApp => inApp.Icon)
                .Concat(definitionCollection.Commands.Values.Select(command => command.Icon))
                .Concat(objectTypeIcons)
                .Where(icon => icon != null && !string.IsNullOrEmpty(icon.Hash))
                .Distinct()
                .ToArray();
        }
    }
}
