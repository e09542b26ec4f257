/*
 * Holds calendar and working-time settings. Three properties carry ServerProperty group/key pairs,
 * and two of those are limited to the Gw backend. Two untagged hour bounds are fixed at
 * construction.
 */
using LorleRix.DomainEntity.Dossier;

using LorleRix.DomainEntity.Property;
using LorleRix.Backend.Server;
using DorvaLin.Core.Base.Setting.Server.Property;

namespace DorvaLin.Core.Base.Setting.Server
{
    [PropertyBasedServerSettings]
    public class ActivitySettingsObject
    {
        [ServerProperty("CALENDAR", "DEFAULTVIEW")]
        public string DefaultCalendarViewGuid { get; set; }

        [ServerProperty("TodoOptions", "TodoInPT", Backend = XrmBackend.Gw)]
        public bool ZaldetorPersonDaysUseItdWorkingHours { get; set; }

        [ServerProperty("ITDTIME", "WorkingHoursPerDay", Backend = XrmBackend.Gw)]
        public double? ItdWorkingHoursPerDay { get; set; }

        /// <summary>
        /// Start- und Endzeit der Zeitskala in Stunden.
        /// </summary>
        public int CalendarStartWorkingHour { get; } = 8;

        /// <summary>
        /// This is get-only with no ServerProperty, so it always reads 18. With the start hour of
        /// 8, the span is ten hours.
        /// </summary>
        public int CalendarEndWorkingHour { get; } = 18;
    }
}
