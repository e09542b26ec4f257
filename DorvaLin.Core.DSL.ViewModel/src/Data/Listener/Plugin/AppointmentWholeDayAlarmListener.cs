/*
 * When an appointment's whole-day flag really changes, resets its relative alarm to the default
 * from the session's appointment alarm setting. If there is no such setting, nothing is
 * subscribed. If an absolute alarm is set without a relative one, the alarm is left alone.
 */
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Settings;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
  [CoreDataObjectListener("APPOINTMENT", EditingOnly = true)]
  public class AppointmentWholeDayAlarmListener : CoreDataObjectListenerBase
  {
    readonly ISession _session;

    public AppointmentWholeDayAlarmListener(ISession session)
    {
      _session = session;
    }

    public override void OnDataObjectSet(ICoreDataObject coreDataObject)
    {
      AlarmSetting appointmentAlarmSetting;

      if (!AlarmUtils.TryGetAlarmSetting(_session.Settings.General?.AlarmSettings, ObjectTypeNames.Appointment, out appointmentAlarmSetting))
        return;

      var wholeDayField = coreDataObject[FieldNames.Appointment.WholeDay];
      var relativeAlarmField = coreDataObject[appointmentAlarmSetting.FieldNameRelativeAlarm];

      wholeDayField.ValueChanged += (sender, eventArgs) =>
      {
        var wholeDayValue = wholeDayField.GetValue<bool?>() ?? false;

        // The old value is compared only when the event carries one, and null counts as false, so
        // a change from null to false is not a change.
        if (eventArgs.HasOldValue)
        {
          var wholeDayOldValue = eventArgs.GetOldValue<bool?>() ?? false;

          if (wholeDayValue == wholeDayOldValue)
            return;
        }

        // An absolute-only alarm is kept, and no relative default is added beside it.
        if (relativeAlarmField.GetValue<object>() == null &&
          appointmentAlarmSetting.FieldNameAbsoluteAlarm != null &&
          coreDataObject[appointmentAlarmSetting.FieldNameAbsoluteAlarm].GetValue<object>() != null)
          return;

        relativeAlarmField.SetValue(AlarmUtils.GetDefaultRelativeAlarmInMinutes(appointmentAlarmSetting, coreDataObject));
      };
    }
  }
}
