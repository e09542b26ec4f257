/*
 * Produces one relative-alarm suggestion provider for each object type that AlarmUtils reports,
 * from the session, as having an alarm setting with relative alarm fields. Create is lazy: the
 * session is read only when enumeration begins, and each new enumeration reads it again. The
 * object type picks the factory method: appointments get their own variant, opportunities a
 * day-only variant, and every other type the general one, all sharing the injected date formatter.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Settings;

namespace DorvaLin.Core.DSL.ViewModel.Data.Suggestion.Provider.Plugin
{
    [SuggestionProviderCollectionFactory]
    public class RelativeAlarmFieldSuggestionProviderCollectionFactory : ISuggestionProviderCollectionFactory
    {
        private readonly ISession _session;
        private readonly IDateFormatter _dateFormatter;

        public RelativeAlarmFieldSuggestionProviderCollectionFactory(ISession session, IDateFormatter dateFormatter)
        {
            _session = session;
            _dateFormatter = dateFormatter;
        }

        public IEnumerable<ISuggestionProvider> Create()
        {
            foreach (var entry in AlarmUtils.GetAlarmSettingsWithRelativeAlarmFields(_session))
            {
                yield return CreateSuggestionProvider(entry.Key, entry.Value);
            }
        }

        private ISuggestionProvider CreateSuggestionProvider(ObjectTypeName objectTypeName, AlarmSetting alarmSetting)
        {
            // The appointment variant is called without the object type name; the other two
            // receive it.
            if (objectTypeName == ObjectTypeNames.Appointment)
            {
                return RelativeAlarmSuggestionProvider.CreateForAppointment(_dateFormatter, alarmSetting);
            }

            if (objectTypeName == ObjectTypeNames.Opportunity)
            {
                return RelativeAlarmSuggestionProvider.CreateDayOnly(_dateFormatter, objectTypeName, alarmSetting);
            }

            // Any type other than appointment and opportunity falls through to here.
            return RelativeAlarmSuggestionProvider.Create(_dateFormatter, objectTypeName, alarmSetting);
        }
    }
}
