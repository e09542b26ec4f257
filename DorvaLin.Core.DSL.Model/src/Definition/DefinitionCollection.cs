/*
 * Holds the result of parsing app definition JSON: the ETag, the per-app definitions keyed by id
 * or object type name, and the collection-wide network, scripting, configuration, customization
 * and web API definitions. The setters are internal, so only code in this assembly fills it.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.InApp.Configuration;
using DorvaLin.Core.DSL.Model.InApp.Customization;
using DorvaLin.Core.DSL.Model.InApp.Network;
using DorvaLin.Core.DSL.Model.InApp.WebApi;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.Scripting;
using DorvaLin.Core.DSL.Model.Widget.Custom;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.Model.Definition
{
	public class DefinitionCollection
	{
		/// <summary>
		/// The concatenation, in input order, of the ETags of the parsed JSON documents that are
		/// not null.
		/// </summary>
		public string ETag { get; internal set; }

		public IDictionary<string, InAppDefinition> InApps { get; internal set; }

		public IReadOnlyDictionary<ObjectTypeName, ObjectTypeDefinition> ObjectTypeDefinitions { get; internal set; }

		/// <summary>
		/// Object types that were created while the per-app definitions were being loaded. Each
		/// type appears once.
		/// </summary>
		public IReadOnlyCollection<ObjectType> ReferencedObjectTypes { get; internal set; }

		public IDictionary<string, CommandDefinition> Commands { get; internal set; }

		public IDictionary<string, IntentDefinition> Intents { get; internal set; }

		public IReadOnlyDictionary<string, CustomWidgetDefinition> CustomWidgets { get; internal set; }

		public AppNetworkDefinition AppNetwork { get; internal set; }

		public GlobalScriptingDefinition Scripting { get; internal set; }

		/// <summary>
		/// Filled from the whole input list at once rather than app by app.
		/// </summary>
		public IConfigurationDefinition Configuration { get; internal set; }

		public ICustomizationDefinition Customization { get; internal set; }

		public WebApiDefinition WebApi { get; internal set; }
	}
}
