/*
 * Recurrence settings for the Open variant. Empty day-of-month and month-of-year fields are
 * represented as null, and only appointments count as recurring.
 */
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Services.Recurrences
{
    public class OpenBackendRecurrenceHandler : IBackendRecurrenceHandler
    {
        public int? EmptyDayOfMonthFieldValue => null;
        public int? EmptyMonthOfYearFieldValue => null;

        public bool IsRecurrenceType(ObjectTypeName objectTypeName)
        {
            return objectTypeName == ObjectTypeNames.Appointment;
        }
    }
}
