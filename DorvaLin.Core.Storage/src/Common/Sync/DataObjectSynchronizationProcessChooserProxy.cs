/*
 * Routes each Sync call either to the OpenSync process or to the legacy process, depending on what
 * the base class reports at that moment.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Storage.LegacySync;
using DorvaLin.Core.Storage.OpenSync;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Storage.Common.Sync
{
  public class DataObjectSynchronizationProcessChooserProxy : DatabaseBehaviourChooserProxy,
    IDataObjectSynchronizationProcess
  {
    private readonly LegacyDataObjectSynchronizationProcess _legacyDataObjectSynchronizationProcess;
    private readonly IOpenSyncSynchronizationProcess _openSyncSynchronizationProcess;

    /// <summary>
    /// This is recomputed on every access, not cached. A change to the feature or state flag
    /// between calls therefore switches which process runs the next sync.
    /// </summary>
    private IDataObjectSynchronizationProcess CurrentSyncProcess => ChooseCurrentHandler();

    private IDataObjectSynchronizationProcess ChooseCurrentHandler()
    {
      if (SyncFrameworkIsInUse())
        return _openSyncSynchronizationProcess;
      
      return _legacyDataObjectSynchronizationProcess;
    }

    public DataObjectSynchronizationProcessChooserProxy(
      LegacyDataObjectSynchronizationProcess legacyDataObjectSynchronizationProcess,
      IOpenSyncSynchronizationProcess openSyncSynchronizationProcess, IServerFeatureSet serverFeatureSet, IApplicationStates applicationStates) : base(serverFeatureSet, applicationStates)
    {
      _legacyDataObjectSynchronizationProcess = legacyDataObjectSynchronizationProcess;
      _openSyncSynchronizationProcess = openSyncSynchronizationProcess;
    }

    /// <summary>
    /// The sync type defaults to both pull and push. The result and any exception come from the
    /// chosen process unchanged.
    /// </summary>
    public async Task<bool> Sync(SyncType syncType = SyncType.Pull | SyncType.Push, CancellationToken? cancellationToken = null)
    {
      return await CurrentSyncProcess.Sync(syncType, cancellationToken);
    }
  }
}
