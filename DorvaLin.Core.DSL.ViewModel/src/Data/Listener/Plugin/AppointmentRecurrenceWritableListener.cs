/*
 * Lets an appointment be written when the server offers recurrence endpoints, or when the
 * appointment has no recurrence period schema; a recurring appointment on a server without those
 * endpoints is reported as not writable.
 */
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.Backend.Server;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
  [CoreDataObjectListener("APPOINTMENT")]
  public class AppointmentRecurrenceWritableListener : CoreDataObjectListenerBase
  {
    readonly IServerFeatureSet _serverFeatureSet;

    public AppointmentRecurrenceWritableListener(IServerFeatureSet serverFeatureSet)
    {
      _serverFeatureSet = serverFeatureSet;
    }

    public override bool OnWritableQueried(ICoreDataObject coreDataObject)
      => _serverFeatureSet.RecurrenceEndpoints.IsAvailable ||
        !coreDataObject[FieldNames.Recurrence.PeriodSchema].GetValue<int?>().HasValue;
  }
}
