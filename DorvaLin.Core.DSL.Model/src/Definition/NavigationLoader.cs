/*
 * Reads a JSON navigation object into an in-app definition: the starting intent, plus external and
 * internal transition lists. Each transition may carry an auto-navigation made of an intent and a
 * form mode. LoadInAppNavigations walks the object's keys and hands each transition array to
 * LoadTransitions, a lazy iterator.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.Navigation;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Definition
{
	public sealed class NavigationLoader : INavigationLoader
	{
		public void LoadInAppNavigations(JObject navigationDefinitions, InAppDefinition inAppDefinition)
		{
			foreach (var item in navigationDefinitions)
			{
				// Unrecognised keys are ignored.
				switch (item.Key)
				{
					case "initialization":
						inAppDefinition.InitialIntent = new IntentProperty(item.Value.Value<string>());
						break;
					case "external":
						inAppDefinition.ExternalTransitions =
							LoadTransitions(item.Value as JArray).ToList();
						break;
					case "internal":
						inAppDefinition.InternalTransitions =
							LoadTransitions(item.Value as JArray).ToList();
						break;
				}
			}
		}

		private IEnumerable<TransitionDefinition> LoadTransitions(JArray transitions)
		{
			foreach (var transition in transitions)
			{
				var intent = transition.Value<string>("intent");
				var form = transition.Value<string>("form");
				// Only null is rejected here; an empty intent or form string still produces a
				// transition.
				if (intent == null || form == null)
				{
					continue;
				}

				// Intent and form are passed on as given, with no check that they name existing
				// definitions.
				var transitionDefinition = new TransitionDefinition(intent, form);
				var autoJson = transition.Value<JToken>("auto");
				// "auto" is optional, and when it is absent AutoNavigation is not set.
				if (autoJson != null)
				{
					transitionDefinition.AutoNavigation = LoadAutoNavigation(autoJson);
				}

				yield return transitionDefinition;
			}
		}

		/// <summary>
		/// For example, {"intent":"x"} with no mode gives intent x and the default mode.
		/// </summary>
		private static AutoNavigationDefinition LoadAutoNavigation(JToken autoNavigationJson)
		{
			var intent = autoNavigationJson.Value<string>("intent");
			// A missing or unknown mode falls back to the enum default; intent may stay null.
			var intentMode = FormStateConverter.FromString(autoNavigationJson.Value<string>("mode")).GetValueOrDefault();

			return new AutoNavigationDefinition(intent, intentMode);
		}
	}
}
