/*
 * Turns device connectivity, client and server feature flags, local settings, application state
 * and the session into yes/no answers. Every property is recomputed on each read, so it follows
 * changes in those sources without any refresh call. Most offline-related answers depend on the
 * private SyncFrameworkIsActive check.
 */
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Base.Setting.Value;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Base.Availability
{
	public class AvailabilitySet : IAvailabilitySet
	{
		private readonly IDeviceInfoProvider _deviceInfoProvider;
		private readonly IFeatureSet _featureSet;
		private readonly IServerFeatureSet _serverFeatureSet;
		private readonly ISettings _settings;
		private readonly IApplicationStates _applicationStates;
		private readonly ISession _session;

		public AvailabilitySet(IDeviceInfoProvider deviceInfoProvider, IFeatureSet featureSet, IServerFeatureSet serverFeatureSet, ISettings settings, IApplicationStates applicationStates, ISession session)
		{
			_deviceInfoProvider = deviceInfoProvider;
			_featureSet = featureSet;
			_serverFeatureSet = serverFeatureSet;
			_settings = settings;
			_applicationStates = applicationStates;
			_session = session;
		}

		public bool DataObjectEditingAvailable => _deviceInfoProvider.NetworkConnectionAvailable || OfflineEditAvailable;

		public bool OfflineEditAvailable => SyncFrameworkIsActive;

		/// <summary>
		/// The upload feature is always required. Without a network connection, it also needs
		/// active sync and deferred uploading. For example, offline with sync active but deferred
		/// uploading off gives false.
		/// </summary>
		public bool ArchiveDocumentCreationAvailable => _featureSet.DocumentUpload.IsAvailable && (
			_deviceInfoProvider.NetworkConnectionAvailable || (SyncFrameworkIsActive && _featureSet.DeferredDocumentUploading.IsAvailable));

		public bool IncludeMaxJournalIdAvailable => SyncFrameworkIsActive;

		public bool FavoriteHandlingOnServerAvailable => SyncFrameworkIsActive;

		/// <summary>
		/// True only when all four offline conditions hold. If any one is false, every answer built
		/// on this check is turned off too.
		/// </summary>
		private bool SyncFrameworkIsActive => _serverFeatureSet.OpenSyncOffline.IsAvailable 
											&& _settings.OfflineEnabled.Value 
											&& _applicationStates.UseSyncFrameworkStorage.Value
											&& _session.Settings.General.OfflineSyncEnabled;



		/// <summary>
		/// Servers without the auto-login privileged operation place no restriction; otherwise the
		/// session owner needs the ALLOWAUTOLOGIN privilege.
		/// </summary>
		public bool AutoLogin => !_serverFeatureSet.AutoLoginPrivilegedOperation.IsAvailable
								 || (_session?.Owner?.IsPrivilegedOperationAvailable(PrivilegedOperations.AllowAutoLogin) ?? false);

		public bool RecentlyUsedOfflineCaptionNeeded => !_deviceInfoProvider.NetworkConnectionAvailable && SyncFrameworkIsActive;

		/// <summary>
		/// The session value counts only when it is exactly true. A null session, settings or
		/// opportunity section counts as false.
		/// </summary>
		public bool IsProductCatalogAvailable => _featureSet.ProductCatalog.IsAvailable || _session?.Settings?.Opportunity?.ProductCatalogAvailable == true ;

		/// <summary>
		/// OpportunityPositionCreation is a flags value, so ProductCatalog and Group can both be
		/// set, and each creation path is tested on its own.
		/// </summary>
		public bool CanCreateOpportunityPositionViaProductCatalog => IsProductCatalogAvailable
																	&& _settings.OpportunityPositionCreation.Value.HasFlag(OpportunityPositionCreationOption.ProductCatalog); 

		public bool CanCreateOpportunityPositionGroupViaForm => _settings.OpportunityPositionCreation.Value.HasFlag(OpportunityPositionCreationOption.Group)
																&& _featureSet.OpportunityPositionGroups.IsAvailable;
	}
}
