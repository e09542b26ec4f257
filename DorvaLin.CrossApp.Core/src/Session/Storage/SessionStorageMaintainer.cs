/*
 * Runs storage upkeep in two phases, each starting with local file maintenance. The global phase
 * migrates an older single-login setup when its login keys are present and no session list is
 * stored. It then deletes secure-storage entries prefixed "Session_" when no non-empty session
 * list exists. The session phase clears sync information when offline data has vanished and moves
 * an older opportunity-creation setting to a new key.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Setting.Value;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Base.Storage;
using DorvaLin.Core.Storage.Files;

namespace DorvaLin.CrossApp.Core.Session.Storage
{
	internal class SessionStorageMaintainer : ISessionStorageMaintainer
	{
		private static readonly ILogger Logger = LogManager.Get<SessionStorageMaintainer>();

		private readonly ILocalFileStorageMaintainer _localFileStorageMaintainer;
		private readonly IValueStorage _valueStorage;
		private readonly ISecureStorage _secureStorage;
		private readonly ISession _session;
		private readonly IStorageItemRepository _storageItemRepository;

		/// <summary>
		/// Migration needs every one of these keys to hold a non-empty string, and the keys are
		/// deleted after any migration attempt.
		/// </summary>
		private readonly string[] _migrationDetectionKeys =
		{
			"Login_Host",
			"Login_UserName"
		};

		public SessionStorageMaintainer(ILocalFileStorageMaintainer localFileStorageMaintainer, IValueStorage valueStorage, ISecureStorage secureStorage,
			ISession session, IStorageItemRepository storageItemRepository)
		{
			_localFileStorageMaintainer = localFileStorageMaintainer;
			_valueStorage = valueStorage;
			_secureStorage = secureStorage;
			_session = session;
			_storageItemRepository = storageItemRepository;
		}

		public async Task MaintainGlobalAsync()
		{
			await _localFileStorageMaintainer.MaintainGlobalAsync().ConfigureAwait(false);

			await MigrateSessionIfRequiredAsync().ConfigureAwait(false);

			// This step reads the session list only after the migration attempt above has
			// finished.
			await MaintainSecureStorageAsync().ConfigureAwait(false);
		}

		public async Task MaintainSessionAsync()
		{
			await _localFileStorageMaintainer.MaintainSessionAsync().ConfigureAwait(false);

			await ResetLastSyncInfoAfterBackupAsync().ConfigureAwait(false);

			MigrateOpportunityPositionCreationSetting();
		}

		private async Task ResetLastSyncInfoAfterBackupAsync()
		{
			var offlineEnabled = _session.SettingStorage.Read<bool>("OfflineEnabled", false);
			// The folder is checked only when offline mode is on; with offline off, nothing is
			// deleted.
			var offlineDataExists = offlineEnabled && await _storageItemRepository.OfflineFilesFolder.ExistsAsync().ConfigureAwait(false);
			if (offlineEnabled && !offlineDataExists)
			{
				Logger.Info("Offline enabled but offline data is missing, resetting last sync info.");
				_session.SettingStorage.Delete("LastSyncTimestamp");
				_session.SettingStorage.Delete("SyncSummary");
			}
		}

		private async Task MigrateSessionIfRequiredAsync()
		{
			if (RequiresSessionMigration())
			{
				try
				{
					// Failures are logged and swallowed so that global maintenance still reaches
					// the secure-storage step.
					await IOC.Construct<ISessionMigrator>().MigrateAsync().ConfigureAwait(false);
				}
				catch (Exception ex)
				{
					Logger.Error("Failed migrating session.", ex);
				}
				finally
				{
					// The keys are removed even after a failure, so the next run no longer detects
					// a migration and does not retry it.
					RemoveMigrationDetectionKeys();
				}
			}
		}

		private bool RequiresSessionMigration()
		{
			// if accounts setting exists then use the session manager
			var sessionsExist = _valueStorage.TryGetString("Session_List", out _);
			// Any stored Session_List, even an empty string, rules out migration, whereas the
			// secure-storage cleanup skips only for a non-empty list.
			if (sessionsExist)
				return false;

			// otherwise see if there are stored authentication parameters
			// if there is then a migration is required
			return _migrationDetectionKeys.All(key =>
			{
				// A key that is missing or holds an empty string makes the All check false.
				if (_valueStorage.TryGetString(key, out var str))
					return !string.IsNullOrEmpty(str);

				return false;
			});
		}

		private void RemoveMigrationDetectionKeys()
		{
			foreach (var key in _migrationDetectionKeys)
				_valueStorage.Delete(key);
		}

		private void MigrateOpportunityPositionCreationSetting()
		{
			var settingStorage = _session.SettingStorage;
			// -1 is returned when the old key is absent, so a negative value means there is
			// nothing to migrate.
			var option = settingStorage.Read("OpportunityPositionCreationOptions", -1);
			if (option < 0)
				return;

			var opportunityPositionCreationOption = (OpportunityPositionCreationOption) option;
			var newOption = opportunityPositionCreationOption;

			// Any option other than None gains the Group flag, while None is stored unchanged.
			if (opportunityPositionCreationOption != OpportunityPositionCreationOption.None)
				newOption |= OpportunityPositionCreationOption.Group;

			settingStorage.Store("OpportunityPositionOrGroupCreationOptions", (int) newOption);
			// Deleting the old key after storing the new one makes this migration run only once
			// per session.
			settingStorage.Delete("OpportunityPositionCreationOptions");
		}

		private async Task MaintainSecureStorageAsync()
		{
			if (_valueStorage.TryGetString("Session_List", out var sessionListString) && !string.IsNullOrEmpty(sessionListString))
				return;

			var sessionKeys = await _secureStorage.FindKeysAsync("Session_").ConfigureAwait(false);
			foreach (var key in sessionKeys)
				await _secureStorage.DeleteAsync(key).ConfigureAwait(false);
		}
	}
}
