/*
 * Finds the default in-app of an app-network group and keeps the answer. The root's result is held
 * in a session-aware lazy value, and other groups' results in a session-aware cache keyed by
 * group. A group's default is its first child app that is standalone and whose initial intent
 * keeps exactly one page. When no child qualifies, a reference to the empty in-app is returned
 * instead.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using VelreRa.Caching;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.InApp.Network;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.ViewModel.InApp
{
	public class SpecialInAppReferenceProvider : ISpecialInAppReferenceProvider
	{
		private readonly IDefinitionRepository _definitionRepository;
		private readonly IAppNetworkItemRepository _appNetworkItemRepository;
		private readonly SessionAwareLazy<SpecialInAppReference> _defaultRootInAppDefinitionLazy;
		private readonly SessionAwareKeyValueCache<IGroupAppNetworkItem, SpecialInAppReference> _defaultInAppDefinitionsByGroup;

		public SpecialInAppReference DefaultRootInApp => _defaultRootInAppDefinitionLazy.Value;

		public SpecialInAppReferenceProvider(IDefinitionRepository definitionRepository, IAppNetworkItemRepository appNetworkItemRepository, ISessionAwareCacheManager sessionAwareCacheManager)
		{
			_definitionRepository = definitionRepository;
			_appNetworkItemRepository = appNetworkItemRepository;
			_defaultRootInAppDefinitionLazy = new SessionAwareLazy<SpecialInAppReference>(sessionAwareCacheManager, ResolveDefaultAppDefinitionForRoot);
			_defaultInAppDefinitionsByGroup = new SessionAwareKeyValueCache<IGroupAppNetworkItem, SpecialInAppReference>(sessionAwareCacheManager);
		}

		private SpecialInAppReference ResolveDefaultAppDefinitionForRoot()
		{
			var definition = FindFirstDefaultAppDefinitionInGroup(_appNetworkItemRepository.RootGroup);

			return GetAsSpecialInAppReference(definition);
		}

		public SpecialInAppReference GetDefaultInAppForGroup(IGroupAppNetworkItem group)
		{
			// A null group is treated as the root group.
			if (group == null)
				return DefaultRootInApp;

			// Results are stored after the first lookup, including empty-in-app fallbacks, so
			// later calls for the same group reuse them.
			if (!_defaultInAppDefinitionsByGroup.TryGetValue(group, out var defaultInApp))
			{
				defaultInApp = ResolveDefaultInAppDefinitionForGroup(group);
				_defaultInAppDefinitionsByGroup[group] = defaultInApp;
			}

			return defaultInApp;
		}

		private SpecialInAppReference ResolveDefaultInAppDefinitionForGroup(IGroupAppNetworkItem group)
		{
			// Root groups share the single lazily held root answer instead of being resolved and
			// cached per instance.
			if (group.IsRootGroup)
				return DefaultRootInApp;

			var definition = FindFirstDefaultAppDefinitionInGroup(group);
			return GetAsSpecialInAppReference(definition);
		}

		private SpecialInAppReference GetAsSpecialInAppReference(InAppDefinition inAppDefinition)
		{
			if (inAppDefinition != null)
				return new SpecialInAppReference(inAppDefinition.Id, false);

			// With no qualifying in-app, the result is marked as empty, using the repository's
			// empty in-app id when that in-app is defined.
			return _definitionRepository.InApps.TryGetInApp("smartdesign.appselection.none", out InAppDefinition emptyInApp)
					? new SpecialInAppReference(emptyInApp.Id, true)

					// Fallback because of timing issues.
					: new SpecialInAppReference("dorvalin.appselection.none", true);
		}

		private InAppDefinition FindFirstDefaultAppDefinitionInGroup(IGroupAppNetworkItem group)
		{
			// Only children of type App count, and their reference item ids are checked in child
			// order. A null group yields no ids.
			var inAppIdsInGroup = group?.Children.Where(appNetworkItem => appNetworkItem.Type == AppNetworkItemType.App).Select(appNetworkItem => appNetworkItem.Reference.ItemId)
				?? Enumerable.Empty<string>();

			return GetFirstDefaultInAppDefinition(inAppIdsInGroup);
		}

		private InAppDefinition GetFirstDefaultInAppDefinition(IEnumerable<string> inAppIds)
		{
			foreach (var inAppId in inAppIds)
			{
				// Skips empty ids, unknown in-apps and in-apps that are not standalone.
				if (string.IsNullOrEmpty(inAppId) || !_definitionRepository.InApps.TryGetInApp(inAppId, out InAppDefinition inAppDefinition) || !inAppDefinition.Standalone)
					continue;

				var initialIntent = inAppDefinition.InitialIntent;

				if (initialIntent == null)
					continue;

				try
				{
					var intent = _definitionRepository.Intents.GetIntentDefinition(initialIntent);

					if (intent == null)
						continue;

					// Example: with children A and B, where A is not standalone and B's initial
					// intent has PagesToKeep 1, A is skipped and B is returned. An intent keeping
					// 2 pages would be skipped.
					if (intent.PagesToKeep == 1)
						return inAppDefinition;
				}
				catch (DefinitionNotFoundException)
				{
					continue;
				}
			}

			return null;
		}
	}
}
