/*
 * Builds view models for the app network's apps and groups, and for standalone in-apps when no app
 * network exists. One path looks items up by reference-id string, used by the indexer and the
 * standalone list. The other takes app-network item definitions, used for group children. Both
 * paths store the bare view model in the session-aware cache under the item id. An app item with a
 * parent group is then wrapped in a new AppItemInGroupViewModel on every call, and the wrapper is
 * never cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Caching;
using DorvaLin.Core.DSL.ViewModel.Service.ImageLoading;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.InApp.Network;
using DorvaLin.Core.Framework.App;
using DorvaLin.Core.Base.Backend.Caching;

namespace DorvaLin.Core.DSL.ViewModel.Service
{
	public class AppViewModelRepository : IAppViewModelRepository
	{
		private readonly IInAppDefinitionRepository _inAppDefinitionRepository;
		private readonly IDefinitionRepository _definitionRepository;
		private readonly IImageLoaderProvider _imageLoaderProvider;
		private readonly SessionAwareKeyValueCache<string, AppViewModel> _appViewModelCache;


		public AppViewModelRepository(IInAppDefinitionRepository inAppDefinitionRepository, IDefinitionRepository definitionRepository, IImageLoaderProvider imageLoaderProvider, SessionAwareKeyValueCache<string, AppViewModel> appViewModelCache)
		{
			_inAppDefinitionRepository = inAppDefinitionRepository;
			_definitionRepository = definitionRepository;
			_imageLoaderProvider = imageLoaderProvider;
			_appViewModelCache = appViewModelCache;
		}

		public AppViewModel this[string appId]
		{
			get { return GetAppViewModel(appId); }
		}

		/// <summary>
		/// parentGroupId is ignored when there is no app network.
		/// </summary>
		public IEnumerable<AppViewModel> GetApps(string parentGroupId = null)
		{
			if (_definitionRepository.AppNetwork == null)
			{
				return GetAllStandaloneApps();
			}
		    return GetAppsInGroup(parentGroupId);
		}


		private IEnumerable<AppViewModel> GetAllStandaloneApps()
		{
			return _inAppDefinitionRepository.StandaloneInApps.Select(inAppDefinition => GetAppViewModel(inAppDefinition.Id));
		}

		private IEnumerable<AppViewModel> GetAppsInGroup(string parentGroupId)
		{
			AppNetworkGroupItemDefinition group = _definitionRepository.AppNetwork.GetGroupDefinition(parentGroupId);

			// A group that cannot be found and a group with no children both produce an empty
			// sequence.
			if (group == null || group.Children.Any() == false)
			{
				return Enumerable.Empty<AppViewModel>();
			}

		    var visibleChildren = group.Children.Where(IsVisibleItem);
		    // CreateAppViewModel returns null for item types other than App and Group, and those
		    // entries are dropped here.
		    IEnumerable<AppViewModel> viewModels = visibleChildren.Select(GetAppViewModel).Where(appViewModel => appViewModel != null);
            return viewModels;

		}

		/// <summary>
		/// An app item is shown only if its in-app definition exists and is standalone. Group items
		/// and any other item type are always shown.
		/// </summary>
		private bool IsVisibleItem(AppNetworkItemDefinition itemDefinition)
		{
		    var appNetworkAppItemDefinition = itemDefinition as AppNetworkAppItemDefinition;
		    if (appNetworkAppItemDefinition != null)
		    {
                try
		        {
		            return _inAppDefinitionRepository[itemDefinition.Id].Standalone;                                                                        
		        }
		        catch (DefinitionNotFoundException)
		        {
		            return false;
		        }
		    }
		    return true;
		}

		private AppViewModel GetAppViewModel(string appReferenceId)
		{
		    // The cache key is appReference.Id, not the full reference id, so the same app reached
		    // through different groups shares one cached view model.
		    AppReference appReference = AppReference.CreateFromAppReferenceId(appReferenceId);
            
			AppViewModel appViewModel;
			if (!_appViewModelCache.TryGetValue(appReference.Id, out appViewModel))
			{
				appViewModel = CreateAppViewModel(appReference);
				_appViewModelCache[appReference.Id] = appViewModel;
			}

		    // Only AppItemViewModel instances are wrapped; group view models are returned
		    // unwrapped even when a parent group id is present.
		    if (string.IsNullOrEmpty(appReference.ParentGroupId) == false)
			{
				var appItemViewModel = appViewModel as AppItemViewModel;
				if (appItemViewModel != null)
				{
					appViewModel = new AppItemInGroupViewModel(appItemViewModel, appReference.ParentGroupId);
				}
			}
		    
			return appViewModel;
		}

		private AppViewModel GetAppViewModel(AppNetworkItemDefinition itemDefinition)
		{
			AppViewModel appViewModel;
			// A null result is not cached, so unknown item types are rebuilt on every request.
			if (!_appViewModelCache.TryGetValue(itemDefinition.Id, out appViewModel))
			{
				appViewModel = CreateAppViewModel(itemDefinition);
				if (appViewModel == null)
				{
					return null;
				}
				_appViewModelCache[itemDefinition.Id] = appViewModel;
			}
		    
			// Items placed directly under the root group are returned unwrapped.
			if (itemDefinition.ParentGroup != null && itemDefinition.ParentGroup != _definitionRepository.AppNetwork.Root)
			{
				var appItemViewModel = appViewModel as AppItemViewModel;
				if (appItemViewModel != null)
				{
					appViewModel = new AppItemInGroupViewModel(appItemViewModel, itemDefinition.ParentGroup.Id);
				}
			}

			return appViewModel;
		}

		private AppViewModel CreateAppViewModel(AppNetworkItemDefinition itemDefinition)
		{
			switch (itemDefinition.Type)
			{
				case AppNetworkItemType.App:
					return CreateAppItemViewModel(itemDefinition.Id);
				case AppNetworkItemType.Group:
					return CreateAppGroupViewModel(itemDefinition as AppNetworkGroupItemDefinition);
			}
			return null;
		}


		private AppViewModel CreateAppViewModel(AppReference appReference)
		{
			if (appReference.IsGroup)
			{
				// If this lookup yields null, CreateAppGroupViewModel builds a group view model
				// with an empty name.
				AppNetworkGroupItemDefinition groupData = _definitionRepository.AppNetwork.GetGroupDefinition(appReference.Id);
				return CreateAppGroupViewModel(groupData);
			}
			else
			{
				return CreateAppItemViewModel(appReference.Id);
			}
		}

		private AppViewModel CreateAppGroupViewModel(AppNetworkGroupItemDefinition appNetworkItemDefinition)
		{
			// The group image is created before the null check, so both branches use the same
			// icon.
			var image = _imageLoaderProvider.AppIconLoader.CreateGroupImage();
			return appNetworkItemDefinition == null
				? new AppGroupViewModel(String.Empty, image)
				: new AppGroupViewModel(appNetworkItemDefinition, image);
		}

		/// <summary>
		/// A missing definition is replaced with a local placeholder that has an empty name, a
		/// color derived from the app id, no forms, and Standalone set to false. The shown code
		/// does not add it to the repository, so only the cached view model keeps it.
		/// </summary>
		private AppItemViewModel CreateAppItemViewModel(string appId)
		{
			InAppDefinition inAppDefinition;
			try
			{
				inAppDefinition = _inAppDefinitionRepository[appId];
			}
			catch (DefinitionNotFoundException)
			{
				// if we are not in the app network we need to produce an inapp definition!!
				inAppDefinition = new InAppDefinition(appId) { Name = string.Empty, Color = ColorRepository.GetColorForApp(appId), Forms = new Dictionary<string, Model.Form.FormDefinition>(), Standalone = false };
			}
			var image = _imageLoaderProvider.AppIconLoader.CreateAppImage(inAppDefinition);

		    return new AppItemViewModel(inAppDefinition, image);
		}
	}
}
