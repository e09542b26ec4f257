/*
 * Builds the global scripting definition from the first apps JSON document whose scripting section
 * has global libraries, together with that section's accessed property groups. When no document
 * qualifies, it returns a definition with no bundle and no groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.DSL.Model.Scripting;
using LorleRix.DomainEntity.Crafty;

namespace DorvaLin.Core.DSL.Model.Definition
{
	public class GlobalScriptingLoader: ISingleDefinitionFromAppsLoader<GlobalScriptingDefinition>
	{
		public GlobalScriptingDefinition Load(IEnumerable<CraftyAppsJson> craftyAppsJsons)
		{
			foreach (JObject scripting in craftyAppsJsons
				.Select(appsJson => appsJson?.Scripting)
				.Where(scripting => scripting != null))
			{
				ScriptingBundleDefinition globalScriptingBundle =
					CreateGlobalScriptingBundle(scripting);
				IReadOnlyCollection<string> accessedProperties =
					GetAccessedProperties(scripting);
				// Sections without globalLibraries are passed over, so a later document can still
				// supply the bundle.
				if (globalScriptingBundle != null)
				{
					return new GlobalScriptingDefinition(globalScriptingBundle, accessedProperties);
				}
			}
			return new GlobalScriptingDefinition(null, Array.Empty<string>());
		}

		//Our Crafty settings always use '/' as separator
		private IReadOnlyCollection<string> GetAccessedProperties(JObject scriptingObject)
		{
			JToken accessedPropertiesToken = scriptingObject["accessedProperties"];
			if (accessedPropertiesToken == null)
			{
				return Array.Empty<string>();
			}
			// Keeps the part of each value before its last '/' and drops empty results and
			// duplicates; for example, user/profile/name and user/profile/age both give
			// user/profile, while name is dropped.
			return accessedPropertiesToken.Values()
				.Select(ReadGroup)
				.Where(group => !string.IsNullOrEmpty(group))
				.Distinct()
				.ToArray();

			string ReadGroup(JToken value)
			{
				string property = value.Value<string>();
				if (string.IsNullOrEmpty(property) || !property.Contains('/'))
				{
					return null;
				}
				return property.Substring(0, property.LastIndexOf('/'));
			}
		}

		private ScriptingBundleDefinition CreateGlobalScriptingBundle(JObject scriptingObject)
		{
			JToken globalLibraries = scriptingObject["globalLibraries"];
			if (globalLibraries == null)
			{
				return null;
			}
			// Missing ref or hash keys give null strings in the bundle rather than failing.
			string refValue = globalLibraries.Value<string>("ref");
			string hashValue = globalLibraries.Value<string>("hash");
			return new ScriptingBundleDefinition(refValue, hashValue);
		}
	}
}
