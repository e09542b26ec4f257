/*
 * Tells recurrence object types apart and gives nullable empty values for the day and month
 * fields.
 */
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Services.Recurrences
{
	public interface IBackendRecurrenceHandler
	{
		int? EmptyDayOfMonthFieldValue { get; }
		int? EmptyMonthOfYearFieldValue { get; }

		bool IsRecurrenceType(ObjectTypeName objectTypeName);
	}
}
