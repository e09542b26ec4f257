/*
 * Turns offline mode on and off by writing settings and application state. Disabling also clears
 * local offline data through the local backend first.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Storage.Common.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Storage.Common.Sync
{
  public class OfflineManager : IOfflineManager
  {
    private readonly IServerFeatureSet _serverFeatureSet;
    private readonly ISettings _settings;
    private readonly IApplicationStates _applicationStates;
    private readonly ILocalBackend _localBackend;
    private static readonly ILogger Logger = LogManager.Get<OfflineManager>();

    public bool Enabled => _settings.OfflineEnabled.Value;

    public OfflineManager(IServerFeatureSet serverFeatureSet, ISettings settings, IApplicationStates applicationStates,
      ILocalBackend localBackend)
    {
      _serverFeatureSet = serverFeatureSet;
      _settings = settings;
      _applicationStates = applicationStates;
      _localBackend = localBackend;
    }

    /// <inheritdoc />
    public void EnableOffline()
    {
      // Enabling starts with dossier offline sync turned off, an empty list of dossier object
      // types and a cleared sync summary.
      _settings.DossierOfflineSyncEnabled.Value = false;
      _settings.DossierOfflineSyncTypes.Value = Array.Empty<LorleRix.DomainEntity.ObjectTypeName>();

      _settings.OfflineEnabled.Value = true;
      _applicationStates.SyncSummary.Value = null;

      // The sync framework storage flag is only ever set to true here, and only if the server
      // offers OpenSyncOffline; otherwise it is left as it was.
      if (_serverFeatureSet.OpenSyncOffline.IsAvailable)
        _applicationStates.UseSyncFrameworkStorage.Value = true;

      Logger.Info("Offline has been enabled.");
    }

    /// <inheritdoc />
    public async Task DisableOfflineAsync()
    {
      // Local data is cleared before any flag changes, so if clearing throws, offline stays
      // enabled and the last synced timestamp is kept.
      await _localBackend.ClearOfflineData();

      _settings.OfflineEnabled.Value = false;
      _settings.DossierOfflineSyncEnabled.Value = false;
      _applicationStates.LastSyncedTimestamp.Value = 0L;
      _applicationStates.SyncSummary.Value = null;

      Logger.Info("Offline has been disabled.");
    }
  }
}
