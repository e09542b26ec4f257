using DorvaLin.Core.Base.Setting.Server;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.Framework.Definition;
using DorvaLin.Core.Framework.Definition.Modifier;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Settings;

namespace DorvaLin.Core.DSL.ViewModel.Definition.Modifier
{
	/// <summary>
	/// Modifies "standalone" attribute of PicassoSearch and SmartSearch apps selecting (or not) one of them for display on app list.
	/// </summary>
	[DefinitionModifier]
	public class SearchAppSelectorDefinitionModifier : DefinitionModifierBase
	{
		public override void OnSettingsLoaded(ICraftyAppDefinitions craftyAppDefinitions, IServerSettings serverSettings)
		{
			ISmartSearchSettingsObject smartSearchSettingsObject = serverSettings.SmartSearch;
			// Missing SmartSearch settings count as an inactive feature.
			var isSmartSearchFeatureActive = smartSearchSettingsObject?.IsActive ?? false;

			bool hasPicassoSearch = craftyAppDefinitions.InApps.TryGetValue("smartdesign.picassosearch", out InAppDefinition picassoSearchApp);
			bool hasSmartSearch = craftyAppDefinitions.InApps.TryGetValue("dorvalin.smartsearch", out InAppDefinition smartSearchApp);

			// Only Standalone is set to false here, never to true, so an app that is hidden by its
			// definition stays hidden.
			if (isSmartSearchFeatureActive)
			{
				// If both are present, show only the Picasso search; otherwise show the one present
				if (hasPicassoSearch && hasSmartSearch)
				{
					smartSearchApp.Standalone = false;
				}
			}
			else
			{
				// Not active, hide all
				if (hasSmartSearch)
				{
					smartSearchApp.Standalone = false;
				}

				if (hasPicassoSearch)
				{
					picassoSearchApp.Standalone = false;
				}
			}
		}
	}
}
