/*
 * Recurrence settings for the Gw variant. Empty day-of-month and month-of-year fields use 0, and
 * only appointments count as recurring.
 */
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Services.Recurrences
{
    public class GwBackendRecurrenceHandler : IBackendRecurrenceHandler
    {

        public int? EmptyDayOfMonthFieldValue => 0;
        public int? EmptyMonthOfYearFieldValue => 0;

        public bool IsRecurrenceType(ObjectTypeName objectTypeName)
        {
            return objectTypeName == ObjectTypeNames.Appointment;
        }
    }
}
