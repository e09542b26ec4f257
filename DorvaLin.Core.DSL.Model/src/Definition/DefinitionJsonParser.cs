/*
 * Builds a DefinitionCollection from a list of app JSON documents. For each app entry that is not
 * null, it runs the in-app, object type, command and intent loaders and gathers their results into
 * dictionaries. While that loop runs, it listens to the static ObjectType.InstanceCreated event to
 * record every ObjectType that reports itself. The remaining loaders then receive the whole
 * document list. Any failure, in a loader or in the parsing itself, is rethrown wrapped in a
 * DslParseException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Extensions;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.Widget.Custom;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty;

namespace DorvaLin.Core.DSL.Model.Definition
{
	public sealed class DefinitionJsonParser : IDefinitionJsonParser
	{
		private readonly IDefinitionLoaderFactory _definitionLoaderFactory;

		public DefinitionJsonParser(IDefinitionLoaderFactory definitionLoaderFactory)
		{
			_definitionLoaderFactory = definitionLoaderFactory;
		}

		public DefinitionCollection Parse(IList<CraftyAppsJson> definitionJsons)
		{
			// A new set of loaders is created for each Parse call, so no loader state carries over
			// from one parse to the next.
			var loaders = _definitionLoaderFactory.CreateLoaders();
			// This query is lazy. It is first enumerated by the loop inside the try, so errors
			// from reading Apps are wrapped too.
			var appTokens = definitionJsons
				.SelectMany(definitionJson => definitionJson.Apps)
				.Where(appJson => appJson != null);
			var inApps = new Dictionary<string, InAppDefinition>();
			var objectTypeDefinitions = new Dictionary<ObjectTypeName, ObjectTypeDefinition>();
			var commands = new Dictionary<string, CommandDefinition>();
			var intents = new Dictionary<string, IntentDefinition>();

			var referencedObjectTypes = new HashSet<ObjectType>();

			// A local handler that captures referencedObjectTypes. The HashSet keeps each object
			// type only once, however often it is raised.
			void LogObjectTypeDependency(object sender, EventArgs eventArgs)
			{
				if (sender is ObjectType objectType)
					referencedObjectTypes.Add(objectType);
			}

			try
			{
				try
				{
					// The subscription covers only the per-app loop. Object types created by the
					// whole-list loaders further down are not recorded.
					ObjectType.InstanceCreated += LogObjectTypeDependency;

					foreach (var appToken in appTokens)
					{
						// Each app yields at most one in-app definition. A later app with the same
						// Id replaces the earlier one.
						PopulateDefinitionFromApp(appToken, loaders.InAppLoader, inApps, inApp => inApp.Id);
						PopulateDefinitionsFromApp(appToken, loaders.ObjectTypeLoader, objectTypeDefinitions, objectTypeDefinition => objectTypeDefinition.ObjectType.Name);
						PopulateDefinitionsFromApp(appToken, loaders.CommandLoader, commands, command => command.Id);
						PopulateDefinitionsFromApp(appToken, loaders.IntentLoader, intents, intent => intent.Id);
					}
				}
				finally
				{
					// Unsubscribing in a finally block means a failed parse does not leave the
					// handler, and the set it captures, attached to the static event.
					ObjectType.InstanceCreated -= LogObjectTypeDependency;
				}

				var definitionCollection = new DefinitionCollection
				{
					ETag = string.Concat(definitionJsons.Select(appsJson => appsJson.ETag).NotNull()),
					Commands = commands,
					InApps = inApps,
					Intents = intents,
					ObjectTypeDefinitions = objectTypeDefinitions,
					ReferencedObjectTypes = referencedObjectTypes,
					AppNetwork = loaders.AppNetworkLoader.Load(definitionJsons),
					Scripting = loaders.GlobalScriptingLoader.Load(definitionJsons),
					CustomWidgets = LoadDefinitionsFromApps(definitionJsons, loaders.CustomWidgetLoader, customWidget => customWidget.Id),
					Configuration = loaders.ConfigurationLoader.Load(definitionJsons),
					Customization = loaders.CustomizationLoader.Load(definitionJsons),
					WebApi = loaders.WebApiLoader.Load(definitionJsons)
				};

				return definitionCollection;
			}
			catch (Exception exception)
			{
				// Callers only ever see a DslParseException, with the original error kept as its
				// cause.
				throw new DslParseException(exception);
			}
		}

		/// <summary>
		/// Stores the loader's single result under its key, using the indexer so a repeated key
		/// overwrites the earlier value. A null result is ignored.
		/// </summary>
		private void PopulateDefinitionFromApp<TKey, TDefinition>(JToken appToken, ISingleDefinitionLoader<TDefinition> definitionLoader, Dictionary<TKey, TDefinition> definitionDict, Func<TDefinition, TKey> keySelector)
		{
			var definition = definitionLoader.Load(appToken);

			if (definition != null)
			{
				definitionDict[keySelector(definition)] = definition;
			}
		}

		/// <summary>
		/// Adds every definition that the loader finds in one app under the key that keySelector
		/// computes.
		/// </summary>
		private void PopulateDefinitionsFromApp<TKey, TDefinition>(JToken appToken, IMultipleDefinitionsLoader<TDefinition> definitionLoader, Dictionary<TKey, TDefinition> definitionDict, Func<TDefinition, TKey> keySelector)
		{
			var definitions = definitionLoader.Load(appToken);
			definitionDict.AddMany(definitions, keySelector);
		}

		/// <summary>
		/// Used for loaders that need all documents at once. It returns a new dictionary keyed by
		/// keySelector.
		/// </summary>
		private IReadOnlyDictionary<TKey, TDefinition> LoadDefinitionsFromApps<TKey, TDefinition>(IEnumerable<CraftyAppsJson> appsJsons, IMultipleDefinitionsFromAppsLoader<TDefinition> definitionLoader, Func<TDefinition, TKey> keySelector)
		{
			var definitions = new Dictionary<TKey, TDefinition>();
			var loadedDefinitions = definitionLoader.Load(appsJsons);
			definitions.AddMany(loadedDefinitions, keySelector);

			return definitions;
		}
	}
}
