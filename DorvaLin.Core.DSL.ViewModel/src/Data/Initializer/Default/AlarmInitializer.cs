/*
 * Gives a new data object a default relative alarm in minutes, but only when the session's general
 * alarm settings have an entry for the object's type and the helper returns a value for this
 * object. In every other case the object is left unchanged. The work is synchronous, so each path
 * returns an already completed task.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default
{
    public class AlarmInitializer : IDataObjectInitializer
    {
        private readonly ISession _session;

        public AlarmInitializer(ISession session)
        {
            _session = session;
        }

        public Task InitializeDataObjectAsync(ICoreDataObject coreDataObject, IDataObjectInitializationParameters initializationParameters)
        {
            if (!AlarmUtils.TryGetAlarmSetting(_session.Settings.General?.AlarmSettings, coreDataObject.ObjectTypeName, out var alarmSetting))
            {
                return Task.CompletedTask;
            }

            var defaultRelativeAlarm = AlarmUtils.GetDefaultRelativeAlarmInMinutes(alarmSetting, coreDataObject);
            // A null default means this object gets no preset alarm, so the field keeps whatever
            // value it already holds.
            if (defaultRelativeAlarm is null)
            {
                return Task.CompletedTask;
            }

            // The value written is the helper's result for this object.
            coreDataObject[alarmSetting.FieldNameRelativeAlarm].SetValue(defaultRelativeAlarm);

            return Task.CompletedTask;
        }
    }
}
