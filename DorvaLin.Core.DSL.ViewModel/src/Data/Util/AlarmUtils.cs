/*
 * Computes default relative alarm offsets and narrows alarm settings to those that name a
 * relative-alarm field. Settings are keyed by object type name. Both TryGetAlarmSetting and
 * GetAlarmSettingsWithRelativeAlarmFields treat a setting with an empty FieldNameRelativeAlarm as
 * unusable.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Settings;

namespace DorvaLin.Core.DSL.ViewModel.Data.Util
{
    public static class AlarmUtils
    {
        private const int ONE_DAY_IN_MINUTES = 24 * 60;

        /// <summary>
        /// Returns null without a setting; coreDataObject is dereferenced without a check, so it
        /// must be non-null whenever a setting is passed. Appointments not marked whole-day, and
        /// all other object types, get DefaultRelativeAlarmInMinutes.
        /// </summary>
        public static int? GetDefaultRelativeAlarmInMinutes(AlarmSetting alarmSetting, ICoreDataObject coreDataObject)
        {
            if (alarmSetting == null)
            {
                return null;
            }

            if (coreDataObject.ObjectTypeName == ObjectTypeNames.Appointment)
            {
                // A null WholeDay value counts as not whole-day.
                bool wholeDay = coreDataObject[FieldNames.Appointment.WholeDay].GetValue<bool?>() == true;
                if (wholeDay)
                {
                    int? dateOnlyRelativeAlarmOfSetInMinutes = alarmSetting.DateOnlyRelativeAlarmOffsetInMinutes;
                    // An offset of 480 gives 1440 - 480 = 960 minutes; a null offset gives a full
                    // day, 1440.
                    return dateOnlyRelativeAlarmOfSetInMinutes == null ? ONE_DAY_IN_MINUTES : ONE_DAY_IN_MINUTES - dateOnlyRelativeAlarmOfSetInMinutes.Value;
                }
            }

            return alarmSetting.DefaultRelativeAlarmInMinutes;
        }

        public static bool TryGetAlarmSetting(IDictionary<ObjectTypeName, AlarmSetting> alarmSettings, ObjectTypeName objectTypeName, out AlarmSetting alarmSetting)
        {
            alarmSetting = null;

            // If the key exists but the setting has no relative-alarm field name, the method
            // returns false, yet the out value still holds the found setting.
            return alarmSettings != null
                   && alarmSettings.TryGetValue(objectTypeName, out alarmSetting)
                   && !string.IsNullOrEmpty(alarmSetting.FieldNameRelativeAlarm);
        }

        /// <summary>
        /// Lazy iterator: the session settings are read only when enumeration starts, and a missing
        /// General section or an empty dictionary yields nothing.
        /// </summary>
        public static IEnumerable<KeyValuePair<ObjectTypeName, AlarmSetting>> GetAlarmSettingsWithRelativeAlarmFields(ISession session)
        {
            var alarmSettings = session.Settings.General?.AlarmSettings;
            if (alarmSettings == null || alarmSettings.Count == 0)
                yield break;

            foreach (var alarmSetting in alarmSettings)
            {
                if (string.IsNullOrEmpty(alarmSetting.Value.FieldNameRelativeAlarm))
                    continue;

                yield return alarmSetting;
            }
        }
    }
}
