/*
 * Lazily turns each entry of the JSON "intents" array into an IntentDefinition, reading
 * pagesToKeep, mode and type.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Intent;

namespace DorvaLin.Core.DSL.Model.Definition
{
	public class IntentLoader : IMultipleDefinitionsLoader<IntentDefinition>
	{
		public IEnumerable<IntentDefinition> Load(JToken jsonAppDefinition)
		{
			var intentDefinitions = jsonAppDefinition.Value<JArray>("intents");
			// With no intents array the sequence is simply empty.
			if (intentDefinitions == null) yield break;
			foreach (var intentDefinition in intentDefinitions)
			{
				string intentId = intentDefinition.Value<string>("id");
				// Entries without an id are skipped.
				if (string.IsNullOrEmpty(intentId))
				{
					continue;
				}

				// When a converter returns no value, GetValueOrDefault leaves Mode or Type at its
				// default.
				yield return new IntentDefinition(intentId)
				{
					PagesToKeep = intentDefinition.Value<int>("pagesToKeep"),
					Mode = FormStateConverter.FromString(intentDefinition.Value<string>("mode")).GetValueOrDefault(),
					Type = IntentTypeConverter.FromString(intentDefinition.Value<string>("type")).GetValueOrDefault()
				};
			}
		}
	}
}
