/*
 * For each object type, gives its interval fields and turns DateTime values into backend strings
 * for interval values and field filters.
 */
using System;
using System.Runtime.CompilerServices;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Services.Dates
{
	public interface IBackendDateTimeHandler
	{
		IntervalFields GetIntervalFields(ObjectTypeName objectTypeName);

		string SerializeIntervalValue(ObjectTypeName objectTypeName, DateTime dateTime);

		string SerializeFilterValue(ObjectTypeName objectTypeName, FieldName fieldName, DateTime dateTime);
	}
}
