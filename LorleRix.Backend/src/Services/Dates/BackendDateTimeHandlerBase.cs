/*
 * Works out which start and end fields form a date interval for an object type, and turns DateTime
 * values into filter strings. Subclasses supply field-name exceptions per type, and every other
 * type uses StartDt and EndDt. GetIntervalFields reads the type's schema from the session metadata
 * and requires both fields to be DATETIME. It marks the interval date-only when either field's
 * precision carries the DateOnly flag. The serialize methods then choose between a full UTC string
 * and a bare date.
 */
using System;
using System.Collections.Generic;
using LorleRix.Backend.Session;
using LorleRix.Backend.Utils;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema;

namespace LorleRix.Backend.Services.Dates
{
	public abstract class BackendDateTimeHandlerBase : IBackendDateTimeHandler
	{
		private readonly IBackendSession _backendSession;

		protected abstract IReadOnlyDictionary<ObjectTypeName, IntervalFieldNames> IntervalFieldExceptions { get; }
		protected class IntervalFieldNames
		{
			public FieldName StartField { get; }
			public FieldName EndField { get; }

			public IntervalFieldNames(FieldName startField, FieldName endField)
			{
				StartField = startField;
				EndField = endField;
			}
		}

		private readonly IntervalFieldNames _defaultIntervalFieldNames = new IntervalFieldNames(FieldNames.StartDt, FieldNames.EndDt);

		/// <summary>
		/// These shared instances are returned for types with the default field names, so no object
		/// is allocated per call; exception types get a new IntervalFields instead.
		/// </summary>
		private readonly IntervalFields _defaultDateTimeIntervalFields = new IntervalFields(FieldNames.StartDt, FieldNames.EndDt, false);
		private readonly IntervalFields _defaultDateOnlyIntervalFields = new IntervalFields(FieldNames.StartDt, FieldNames.EndDt, true);

		protected BackendDateTimeHandlerBase(IBackendSession backendSession)
		{
			_backendSession = backendSession;
		}

		public IntervalFields GetIntervalFields(ObjectTypeName objectTypeName)
		{
			// A null or unknown type gives null rather than the default fields.
			if (objectTypeName == null || !_backendSession.Metadata.TryGetObjectType(objectTypeName, out var objectTypeMetadata))
			{
				return null;
			}

			var isException = false;

			if (!IntervalFieldExceptions.TryGetValue(objectTypeName, out var intervalFieldNames))
			{
				intervalFieldNames = _defaultIntervalFieldNames;
			}
			else
			{
				isException = true;
			}

			// Both fields must exist and be typed DATETIME, compared case-insensitively; otherwise
			// the type has no usable interval and null is returned.
			if (!objectTypeMetadata.Schema.TryGetFieldDescription(intervalFieldNames.StartField, out var startFieldDescription)
				|| !startFieldDescription.FieldTypeName.Equals("DATETIME", StringComparison.OrdinalIgnoreCase))
			{
				return null;
			}

			if (!objectTypeMetadata.Schema.TryGetFieldDescription(intervalFieldNames.EndField, out var endFieldDescription)
				|| !endFieldDescription.FieldTypeName.Equals("DATETIME", StringComparison.OrdinalIgnoreCase))
			{
				return null;
			}

			// One date-only field is enough to make the whole interval date-only.
			var isDateOnly = IsDateOnlyField(startFieldDescription) || IsDateOnlyField(endFieldDescription);

			if (!isException)
			{
				return (isDateOnly) ? _defaultDateOnlyIntervalFields : _defaultDateTimeIntervalFields;
			}

			return new IntervalFields(intervalFieldNames.StartField, intervalFieldNames.EndField, isDateOnly);
		}

		private bool IsDateOnlyField(FieldDescription fieldDescription)
		{
			// Precision is read as a DateTimeFormatOption bit set; a field without precision
			// counts as a full date-time field.
			if (fieldDescription.Precision.HasValue)
			{
				return ((DateTimeFormatOption)fieldDescription.Precision.Value).HasFlag(DateTimeFormatOption.DateOnly);
			}

			return false;
		}

		public string SerializeIntervalValue(ObjectTypeName objectTypeName, DateTime dateTime)
		{
			var intervalFields = GetIntervalFields(objectTypeName);

			// When the type has no interval, DateOnly falls back to false, which gives the full
			// UTC format.
			return SerializeFilterValue(dateTime, intervalFields?.DateOnly ?? false);
		}

		public string SerializeFilterValue(ObjectTypeName objectTypeName, FieldName fieldName, DateTime dateTime)
		{
			bool isDateOnlyField;

			// If any link in this chain fails (null name, unknown type or field, or no precision),
			// the value is formatted as a date-time.
			if (objectTypeName != null && fieldName != null && _backendSession.Metadata.TryGetObjectType(objectTypeName, out var objectTypeMetadata) && objectTypeMetadata.Schema.TryGetFieldDescription(fieldName, out var fieldDescription) && fieldDescription.Precision.HasValue)
			{
				isDateOnlyField = ((DateTimeFormatOption)fieldDescription.Precision.Value).HasFlag(DateTimeFormatOption.DateOnly);
			}
			else
			{
				isDateOnlyField = false;
			}

			return SerializeFilterValue(dateTime, isDateOnlyField);
		}

		private string SerializeFilterValue(DateTime dateTime, bool isDateOnlyField)
		{
			if (!isDateOnlyField)
			{
				return BackendDateTimeUtils.FormatAsBackendUtcDateTimeString(dateTime);
			}

			// The time of day is dropped and the date is written as a four-digit year, month and
			// day joined by hyphens, using the invariant culture so the current culture cannot
			// change the separators or calendar.
			return dateTime.Date.ToString("yyyy'-'MM'-'dd", System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
