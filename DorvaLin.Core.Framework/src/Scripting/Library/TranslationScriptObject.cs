/*
 * Global "Translation" object with two sources: getAppTranslation reads the app's resource strings
 * for the current UI culture, while undefined properties expose the translations of the current
 * in-app definition. The in-app id is fetched from the provider on each access, so the visible
 * keys follow whichever in-app is current. Without an id or a matching definition the object lists
 * no keys and defers to base behaviour.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.Framework.Scripting.Interop;
using LorleRix.Backend;
using LorleRix.DomainEntity.Crafty;
using Strings = DorvaLin.Core.Base.Resource.Strings.Strings;

namespace DorvaLin.Core.Framework.Scripting.Library
{
	[ScriptObjectWithUndefinedProperties]
	[GlobalScriptObject("Translation")]
	public class TranslationScriptObject : ScriptObjectBase
	{
		private static readonly ResourceManager ResourceManager = new ResourceManager(typeof(Strings));

		private readonly IInAppDefinitionRepository _inAppDefinitionRepository;
		/// <summary>
		/// Called on every lookup rather than once, so the active in-app can change after
		/// construction.
		/// </summary>
		private readonly Func<string> _inAppIdProvider;

		public TranslationScriptObject(
			IInAppDefinitionRepository inAppDefinitionRepository, 
			Func<string> inAppIdProvider)
		{
			_inAppDefinitionRepository = inAppDefinitionRepository;
			_inAppIdProvider = inAppIdProvider;
		}

		[ScriptObjectMethod("getAppTranslation")]
		public string GetAppTranslation(string stringKey)
		{
			// ResourceManager.GetString yields null for a key with no entry in this culture or its
			// fallbacks.
			return ResourceManager.GetString(stringKey, CultureInfo.CurrentUICulture);
		}

		public override IEnumerable<string> GetUndefinedPropertyNames()
		{
			if (!TryGetTranslations(out var translations))
			{
				return Enumerable.Empty<string>();
			}

			return translations.Keys;
		}

		public override object GetUndefinedPropertyValue(string propertyName)
		{
			if (TryGetTranslations(out var translations))
			{
				if (translations.TryGetValue(propertyName, out var translation))
				{
					// Values are wrapped for the script rather than returned as raw strings.
					return new Scripting.Translation.ScriptTranslationValue(translation);
				}
			}

			return base.GetUndefinedPropertyValue(propertyName);
		}

		private bool TryGetTranslations(out Dictionary<string, string> translations)
		{
			var inAppId = _inAppIdProvider();
			translations = null;

			if (!string.IsNullOrEmpty(inAppId) && _inAppDefinitionRepository.TryGetInApp(inAppId, out InAppDefinition inAppDefinition))
			{
				translations = inAppDefinition.Translations;
			}

			return translations != null;
		}
	}
}
