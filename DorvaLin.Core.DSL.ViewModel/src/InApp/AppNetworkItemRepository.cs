/*
 * Builds a tree of app network items (groups, in-apps, views, calendar views and records) from the
 * definition repository, and answers lookups by id or reference against a flat list of the same
 * items. CreateAppNetworkData starts from a root group. If no app network definition exists, it
 * puts each standalone in-app directly under the root; otherwise it walks the app network
 * definition recursively. Each created item is added both to the flat list and to its parent
 * group, so lookups scan the list in creation order while RootGroup exposes the hierarchy. Every
 * public member reads through a session-aware lazy value, so nothing is built until first access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.InApp.Network;
using DorvaLin.Core.DSL.Model.Resources;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Navigation;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;

namespace DorvaLin.Core.DSL.ViewModel.InApp
{
	public class AppNetworkItemRepository : IAppNetworkItemRepository
	{
		/// <summary>
		/// Holds the result of one build: the flat list in creation order, with the root first, and
		/// the root group itself.
		/// </summary>
		private class AppNetworkData
		{
			public List<IAppNetworkItem> List { get; } = new List<IAppNetworkItem>();
			public RootGroupAppNetworkItem Root { get; set; }
		}

		private const string VIEWTYPE_CALENDAR = "CALENDAR";
		private readonly IDefinitionRepository _definitionRepository;
		private readonly IImageProviders _imageProviders;
		private readonly IBackend _backend;
		private readonly ICoreViewObjectFactory _coreViewObjectFactory;
		private readonly IContextItemFactory _contextItemFactory;
		private readonly IDataObjectRepository _dataObjectRepository;
		private readonly INavigationDecisionService _navigationDecisionService;
		private readonly IServerFeatureSet _serverFeatureSet;

		/// <summary>
		/// Filled by CreateAppNetworkData on the first Value access; RootGroup and every lookup
		/// read through it.
		/// </summary>
		private readonly SessionAwareLazy<AppNetworkData> _appNetworkDataLazy;

        public IGroupAppNetworkItem RootGroup
        {
            get { return _appNetworkDataLazy.Value.Root; }
        }

		public AppNetworkItemRepository(
			IDefinitionRepository definitionRepository,
			ISessionAwareCacheManager sessionAwareCacheManager,
			IImageProviders imageProviders,
			IBackend backend,
			ICoreViewObjectFactory coreViewObjectFactory,
			IContextItemFactory contextItemFactory,
			IDataObjectRepository dataObjectRepository,
			INavigationDecisionService navigationDecisionService,
			IServerFeatureSet serverFeatureSet)
		{
			_definitionRepository = definitionRepository;
			_imageProviders = imageProviders;
			_backend = backend;
			_coreViewObjectFactory = coreViewObjectFactory;
			_contextItemFactory = contextItemFactory;
			_dataObjectRepository = dataObjectRepository;
			_navigationDecisionService = navigationDecisionService;
			_serverFeatureSet = serverFeatureSet;

			// The constructor might be invoked before a session is available, hence we resort to a lazy variable evaluation.
			_appNetworkDataLazy = new SessionAwareLazy<AppNetworkData>(sessionAwareCacheManager, CreateAppNetworkData);
		}

		private AppNetworkData CreateAppNetworkData()
		{
			var appNetworkData = new AppNetworkData
			{
				Root = new RootGroupAppNetworkItem(
					_navigationDecisionService,   
					GetAppGroupIconImage())
			};
			// Listing the root lets reference lookups find it as well.
			appNetworkData.List.Add(appNetworkData.Root);

			if (_definitionRepository.AppNetwork == null)
			{
				PopulateInAppDefinitionsWithoutAppNetworkItem(
					appNetworkData.List, appNetworkData.Root,
					_definitionRepository.InApps.StandaloneInApps);
			}
			else
			{
				PopulateInAppDefinitionFromAppNetworkGroup(appNetworkData.List, appNetworkData.Root, _definitionRepository.AppNetwork.Root);
			}

			return appNetworkData;
		}

		private void PopulateInAppDefinitionsWithoutAppNetworkItem(
			List<IAppNetworkItem> inAppList,
			GroupAppNetworkItem parentGroup, IEnumerable<InAppDefinition> inAppDefinitions)
		{
			// No filtering happens here: every definition yielded becomes one in-app item under
			// parentGroup, in the order given.
			foreach (var inAppDefinition in inAppDefinitions
				.Select(inAppDefinition => new InAppAppNetworkItem(
					_navigationDecisionService, inAppDefinition, 
					parentGroup, 
					_imageProviders.GetIconImage(inAppDefinition.Icon, IconImageOptions.Default))))
			{
				inAppList.Add(inAppDefinition);
				parentGroup.Add(inAppDefinition);
			}
		}
		
		private void PopulateInAppDefinitionFromAppNetworkGroup(List<IAppNetworkItem> inAppList, GroupAppNetworkItem parentGroup, AppNetworkGroupItemDefinition parentGroupDefinition)
		{
			// Keeps the flat list and the current group's children in step; every item created
			// during the walk goes through here.
			void AppendInApp(IAppNetworkItem inApp)
			{
				inAppList.Add(inApp);
				parentGroup.Add(inApp);
			}

			foreach (AppNetworkItemDefinition itemDefinition in parentGroupDefinition.Children)
			{
				switch (itemDefinition)
				{
					case AppNetworkAppItemDefinition appDefinition:
						// App entries whose id is unknown, or whose in-app is not standalone, are
						// dropped without notice.
						if (_definitionRepository.InApps.TryGetInApp(appDefinition.Id, out InAppDefinition appAppDefinition) && appAppDefinition.Standalone)
						{
							AppendInApp(new InAppAppNetworkItem(_navigationDecisionService, appAppDefinition, parentGroup, _imageProviders.GetIconImage(appAppDefinition.Icon, IconImageOptions.Default)));
						}
						break;
					case AppNetworkGroupItemDefinition groupDefinition:
						// The group is appended before its children are walked, so in the flat
						// list a group always precedes its descendants (pre-order).
						var group = new SubGroupAppNetworkItem(_navigationDecisionService, parentGroup, groupDefinition, GetAppGroupIconImage());
						AppendInApp(group);
						PopulateInAppDefinitionFromAppNetworkGroup(inAppList, group, groupDefinition);
						break;
					case AppNetworkViewItemDefinition viewDefinition:
						if (_definitionRepository.InApps.TryGetInApp(viewDefinition.RelatedAppId, out InAppDefinition relatedView))
						{
							// Only an ordinal match of both the related app id and the view type
							// gives a calendar item; any other view of that app, or one with a
							// different case, becomes a plain ViewAppNetworkItem.
							if (string.Equals(viewDefinition.RelatedAppId, "smartdesign.calendar", StringComparison.Ordinal) && string.Equals(viewDefinition.ViewType, VIEWTYPE_CALENDAR))
							{
								AppendInApp(new CalendarAppNetworkItem(_navigationDecisionService, relatedView, 
									viewDefinition, parentGroup, 
									_imageProviders.GetIconImage(relatedView.Icon, IconImageOptions.Default)));
							}
							else
							{
								AppendInApp(new ViewAppNetworkItem(_backend, _coreViewObjectFactory, _contextItemFactory, 
									_navigationDecisionService, _serverFeatureSet, 
									relatedView, viewDefinition, parentGroup, 
									_imageProviders.GetIconImage(relatedView.Icon, IconImageOptions.Default)));
							}
						}
						break;
					// Views and records are skipped when their related in-app is missing; unlike
					// app entries, that in-app need not be standalone.
					case AppNetworkRecordItemDefinition recordDefinition:
						if (_definitionRepository.InApps.TryGetInApp(recordDefinition.RelatedAppId, out InAppDefinition relatedRecord))
						{
							AppendInApp(new RecordAppNetworkItem(_definitionRepository.ObjectTypes, _dataObjectRepository, _navigationDecisionService,
								relatedRecord, recordDefinition, parentGroup, _imageProviders.GetIconImage(relatedRecord.Icon, IconImageOptions.Default)));
						}
						break;
				}
			}
		}

		/// <summary>
		/// Returns null when the "smartdesign.appselection" in-app is not defined or has no icon,
		/// and groups are then created with a null icon.
		/// </summary>
		private ICrossImage GetAppGroupIconImage()
		{
			CrossCraftyIcon icon = _definitionRepository.InApps.TryGetInApp("smartdesign.appselection", out InAppDefinition appSelectionAppDefinition)
				? appSelectionAppDefinition.Icon
				: null;

			return icon != null
				? _imageProviders.GetIconImage(icon, IconImageOptions.Default)
				: null;
		}

		public bool TryGetItem(string itemId, out IAppNetworkItem item)
		{
			// Matches ItemId ignoring case and takes the first hit in creation order, so with
			// duplicate ids an earlier item in the pre-order walk shadows later ones.
			item = _appNetworkDataLazy.Value.List.FirstOrDefault(app => string.Equals(app.Reference.ItemId, itemId, StringComparison.OrdinalIgnoreCase));
			return item != null;
		}

		public bool TryGetItem(AppNetworkItemReference reference, out IAppNetworkItem item)
		{
			item = _appNetworkDataLazy.Value.List.FirstOrDefault(app => app.Reference.Equals(reference));
			return item != null;
		}

		public bool TryGetInApp(string inAppId, out IAppNetworkItem inAppItem)
		{
			// The generic overload compares ids ordinally and considers only InAppAppNetworkItem
			// instances, so "Foo" does not find "foo", and a group or view with the same id is
			// ignored.
			inAppItem = TryGetItem(inAppId, out InAppAppNetworkItem inAppAppNetworkItem) ? inAppAppNetworkItem : null;
			return inAppItem != null;
		}

		public bool TryGetGroup(string groupId, out IGroupAppNetworkItem groupItem)
		{
			// A null or empty id, or the root's GroupId in any case, returns the root without
			// scanning.
			if (string.IsNullOrEmpty(groupId) || string.Equals(groupId, RootGroup.GroupId, StringComparison.OrdinalIgnoreCase))
			{
				groupItem = RootGroup;
				return true;
			}

			// An out argument must match the parameter type exactly, so this binds to the generic
			// overload with T = IGroupAppNetworkItem: only groups match, and case matters, unlike
			// the root check above.
			return TryGetItem(groupId, out groupItem);
		}

		private bool TryGetItem<T>(string id, out T inApp) where T : class, IAppNetworkItem
		{
			// The `as T` cast cannot yield null for a matched item, because the predicate already
			// checked `is T`.
			inApp = _appNetworkDataLazy.Value.List.FirstOrDefault(app => (app is T) && string.Equals(app.Reference.ItemId, id, StringComparison.Ordinal)) as T;
			return inApp != null;
		}
	}
}
