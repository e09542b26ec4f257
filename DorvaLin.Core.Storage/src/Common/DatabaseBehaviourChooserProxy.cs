/*
 * Chooses between the sync framework and legacy storage paths for subclasses: SyncFrameworkIsInUse
 * is true only when the server offers OpenSyncOffline and the UseSyncFrameworkStorage application
 * state is set.
 */
using DorvaLin.Core.Base.Setting;
using LorleRix.Backend.Server.Feature;

namespace DorvaLin.Core.Storage.Common
{
  public abstract class DatabaseBehaviourChooserProxy
  {
    private readonly IServerFeatureSet _serverFeatureSet;
    private readonly IApplicationStates _applicationStates;

    protected DatabaseBehaviourChooserProxy(IServerFeatureSet serverFeatureSet, IApplicationStates applicationStates)
    {
      _serverFeatureSet = serverFeatureSet;
      _applicationStates = applicationStates;
    }

    protected bool SyncFrameworkIsInUse()
    {
      return _serverFeatureSet.OpenSyncOffline.IsAvailable && _applicationStates.UseSyncFrameworkStorage.Value;
    }
  }
}
