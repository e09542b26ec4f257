/*
 * Builds the fixed list of choices for a relative-alarm field, where each value is a number of
 * minutes before the event, and turns a stored minute count that is not in the list into a
 * readable label. The three factory methods differ only in the predicate that decides whether
 * sub-day offsets are offered and in which fields are declared as dependencies. On each call,
 * GetSuggestions asks that predicate, then builds one of three lists: sub-day plus whole-day
 * offsets, whole-day offsets shifted by a configured time of day, or plain whole-day offsets. Each
 * list starts with a null entry, whose label depends on whether an absolute alarm is set while the
 * relative field is empty. CreateCustomValue uses the nested RelativeAlarmDuration class to split
 * minutes into calendar-like units.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema;
using LorleRix.DomainEntity.Settings;

namespace DorvaLin.Core.DSL.ViewModel.Data.Suggestion.Provider.Plugin
{
	public class RelativeAlarmSuggestionProvider : SuggestionProviderBase
	{
		private readonly IDateFormatter _dateFormatter;
		private readonly AlarmSetting _alarmSetting;
		/// <summary>
		/// Evaluated on every GetSuggestions call against the current dependent fields; true
		/// selects the list that includes the 5 to 1080 minute offsets.
		/// </summary>
		private readonly RelativeAlarmSupportsFractionalValuesDelegate _supportsFractionalValuesDelegate;

		/// <summary>
		/// Sub-day offsets are offered unless WholeDay is true; a null WholeDay becomes false
		/// through GetValueOrDefault, so the offsets are shown. WholeDay is always declared as a
		/// dependency because the predicate reads it, and the absolute alarm field is added when
		/// configured because CreateNullAlarmPossibleValue reads it.
		/// </summary>
		public static ISuggestionProvider CreateForAppointment(IDateFormatter dateFormatter, AlarmSetting alarmSetting)
		{
			return new RelativeAlarmSuggestionProvider(dateFormatter, ObjectTypeNames.Appointment, alarmSetting,
				dependentFields => !dependentFields.GetValue<bool?>(FieldNames.Appointment.WholeDay).GetValueOrDefault(),
				alarmSetting.FieldNameAbsoluteAlarm != null
					? new[] { FieldNames.Appointment.WholeDay, alarmSetting.FieldNameAbsoluteAlarm }
					: new[] { FieldNames.Appointment.WholeDay });
		}

		/// <summary>
		/// The predicate is always false, so the list comes from either the time-of-day offset
		/// branch or the plain whole-day branch.
		/// </summary>
		public static ISuggestionProvider CreateDayOnly(IDateFormatter dateFormatter, ObjectTypeName objectTypeName,
			AlarmSetting alarmSetting)
		{
			return new RelativeAlarmSuggestionProvider(dateFormatter, objectTypeName, alarmSetting,
				_ => false,
				alarmSetting.FieldNameAbsoluteAlarm != null
					? new[] { alarmSetting.FieldNameAbsoluteAlarm }
					: null);
		}

		/// <summary>
		/// The predicate is always true, so every list from this provider includes the sub-day
		/// offsets.
		/// </summary>
		public static ISuggestionProvider Create(IDateFormatter dateFormatter, ObjectTypeName objectTypeName, AlarmSetting alarmSetting)
		{
			return new RelativeAlarmSuggestionProvider(dateFormatter, objectTypeName, alarmSetting,
				_ => true,
				alarmSetting.FieldNameAbsoluteAlarm != null
					? new[] { alarmSetting.FieldNameAbsoluteAlarm }
					: null);
		}

		public override ObjectTypeName ObjectTypeName { get; }

		public sealed override FieldName FieldName => _alarmSetting.FieldNameRelativeAlarm;

		public override bool CustomValueAllowed => false;

		public override DependentDataReferences Dependencies { get; }

		/// <summary>
		/// Handlers are neither stored nor raised, so subscribers are never notified; the
		/// suggestions are rebuilt from settings and arguments on each call instead.
		/// </summary>
		public override event EventHandler Changed
		{
			add { }
			remove { }
		}

		/// <summary>
		/// A null extraDependencyFieldNames yields DependentDataReferences.Empty rather than an
		/// empty field list.
		/// </summary>
		private RelativeAlarmSuggestionProvider(IDateFormatter dateFormatter, ObjectTypeName objectTypeName,
			AlarmSetting alarmSetting, RelativeAlarmSupportsFractionalValuesDelegate supportsFractionalValuesDelegate,
			FieldName[] extraDependencyFieldNames = null)
		{
			_dateFormatter = dateFormatter;
			_alarmSetting = alarmSetting;
			_supportsFractionalValuesDelegate = supportsFractionalValuesDelegate;
			ObjectTypeName = objectTypeName;
			Dependencies = extraDependencyFieldNames != null
				? DependentDataReferences.WithFields(extraDependencyFieldNames)
				: DependentDataReferences.Empty;
		}

		/// <summary>
		/// Exactly one value may be selected, whatever the object or field.
		/// </summary>
		public override SelectionValueListFieldType.PossibleValueCardinality GetCardinality(IDataObject dataObject, IFieldDefinition fieldDefinition, IDependentFields dependentFields)
		{
			return SelectionValueListFieldType.PossibleValueCardinality.One;
		}

		public override SelectionValueListFieldType.IPossibleValueCollection GetSuggestions(IDataObject dataObject,
			IFieldDefinition fieldDefinition, IDependentFields dependentFields)
		{
			return new SelectionValueListFieldType.PossibleValues(GetRelativeAlarmPossibleValues(dataObject, dependentFields));
		}

		private IEnumerable<SelectionValueListFieldType.IPossibleValue>
			GetRelativeAlarmPossibleValues(IDataObject dataObject, IDependentFields dependentFields)
		{
			// Order here is null entry, then 0, then 5 through 1080 minutes, then 1440 through
			// 20160 minutes.
			if (_supportsFractionalValuesDelegate(dependentFields))
			{
				return CreateNullAlarmPossibleValue(dataObject, dependentFields)
					.Yield()
					.Append(new SelectionValueListFieldType.PossibleValue(0, Strings.AlarmSuggestionJustWhenStarts))
					.Concat(CreateFractionalSuggestions())
					.Concat(CreateWholeDaySuggestions());
			}

			// Only a positive offset selects this branch; a missing offset, zero or a negative
			// offset falls through to the plain whole-day list.
			if (_alarmSetting.DateOnlyRelativeAlarmOffsetInMinutes.HasValue &&
				_alarmSetting.DateOnlyRelativeAlarmOffsetInMinutes.Value > 0)
			{
				return CreateNullAlarmPossibleValue(dataObject, dependentFields)
					.Yield()
					.Concat(CreateWholeDayRelativeSuggestions(_alarmSetting.DateOnlyRelativeAlarmOffsetInMinutes.Value));
			}

			// Here 0 is labelled as the day of the event instead of the moment the event starts.
			return CreateNullAlarmPossibleValue(dataObject, dependentFields)
				.Yield()
				.Append(new SelectionValueListFieldType.PossibleValue(0, Strings.AlarmSuggestionOnDayOfEvent))
				.Concat(CreateWholeDaySuggestions());
		}

		/// <summary>
		/// Returns the null-valued first entry. It is labelled Unknown only when an absolute alarm
		/// field is configured, that field has a non-null value in dependentFields, and the
		/// relative field has no value. In every other case it is labelled NoAlarm.
		/// </summary>
		private SelectionValueListFieldType.IPossibleValue CreateNullAlarmPossibleValue(IDataObject dataObject, IDependentFields dependentFields)
		{
			bool RelativeAlarmFieldHasValue()
			{
				// A saving object is checked through GetOriginalField. Other objects use
				// TryGetField, where a missing field counts the same as a null value.
				if (dataObject is ISavingDataObject savingDataObject)
				{
					return savingDataObject.GetOriginalField<object>(_alarmSetting.FieldNameRelativeAlarm) != null;
				}

				return dataObject.TryGetField(_alarmSetting.FieldNameRelativeAlarm, out object value) && value != null;
			}

			if (_alarmSetting.FieldNameAbsoluteAlarm != null &&
			    dependentFields.GetValue<object>(_alarmSetting.FieldNameAbsoluteAlarm) != null &&
			    !RelativeAlarmFieldHasValue())
			{
				return new SelectionValueListFieldType.PossibleValue(null, Strings.AlarmSuggestionUnknown);
			}

			return new SelectionValueListFieldType.PossibleValue(null, Strings.AlarmSuggestionNoAlarm);
		}

		private IEnumerable<SelectionValueListFieldType.IPossibleValue> CreateFractionalSuggestions()
		{
			yield return new SelectionValueListFieldType.PossibleValue(5, Strings.AlarmSuggestionFiveMinutes);
			yield return new SelectionValueListFieldType.PossibleValue(10, Strings.AlarmSuggestionTenMinutes);
			yield return new SelectionValueListFieldType.PossibleValue(15, Strings.AlarmSuggestionFifteenMinutes);
			yield return new SelectionValueListFieldType.PossibleValue(30, Strings.AlarmSuggestionThirtyMinutes);
			yield return new SelectionValueListFieldType.PossibleValue(60, Strings.AlarmSuggestionOneHour);
			yield return new SelectionValueListFieldType.PossibleValue(120, Strings.AlarmSuggestionTwoHours);
			yield return new SelectionValueListFieldType.PossibleValue(180, Strings.AlarmSuggestionThreeHours);
			yield return new SelectionValueListFieldType.PossibleValue(240, Strings.AlarmSuggestionFourHours);
			yield return new SelectionValueListFieldType.PossibleValue(300, Strings.AlarmSuggestionFiveHours);
			yield return new SelectionValueListFieldType.PossibleValue(360, Strings.AlarmSuggestionSixHours);
			yield return new SelectionValueListFieldType.PossibleValue(420, Strings.AlarmSuggestionSevenHours);
			yield return new SelectionValueListFieldType.PossibleValue(480, Strings.AlarmSuggestionEightHours);
			yield return new SelectionValueListFieldType.PossibleValue(540, Strings.AlarmSuggestionNineHours);
			yield return new SelectionValueListFieldType.PossibleValue(600, Strings.AlarmSuggestionTenHours);
			yield return new SelectionValueListFieldType.PossibleValue(660, Strings.AlarmSuggestionElevenHours);
			yield return new SelectionValueListFieldType.PossibleValue(720, Strings.AlarmSuggestionTwelveHours);
			yield return new SelectionValueListFieldType.PossibleValue(1080, Strings.AlarmSuggestionEighteenHours);
		}

		/// <summary>
		/// wholeDayOffset is a time of day in minutes. Adding it to DateTime.MinValue, which is at
		/// midnight, lets the formatter print it as a short time; for example, 540 prints as 09:00.
		/// Each stored value is the day count in minutes minus the offset, so with 540 the one-day
		/// entry stores 1440 - 540 = 900.
		/// </summary>
		private IEnumerable<SelectionValueListFieldType.IPossibleValue> CreateWholeDayRelativeSuggestions(int wholeDayOffset)
		{
			string dateFormatString =
				_dateFormatter.FormatDateTime(DateTime.MinValue.AddMinutes(wholeDayOffset),
					DateTimeFormatOption.TimeOnly | DateTimeFormatOption.NoSeconds, DateTimeFormatLength.Short);

			// The same-day entry stores 0 for any offset; only its label carries the time.
			yield return new SelectionValueListFieldType.PossibleValue(0,
				$"{Strings.AlarmSuggestionOnDayOfEvent} ({dateFormatString})");
			yield return new SelectionValueListFieldType.PossibleValue(1440 - wholeDayOffset,
				$"{Strings.AlarmSuggestionOneDay} ({dateFormatString})");
			yield return new SelectionValueListFieldType.PossibleValue(2880 - wholeDayOffset,
				$"{Strings.AlarmSuggestionTwoDays} ({dateFormatString})");
			yield return new SelectionValueListFieldType.PossibleValue(4320 - wholeDayOffset,
				$"{Strings.AlarmSuggestionThreeDays} ({dateFormatString})");
			yield return new SelectionValueListFieldType.PossibleValue(5760 - wholeDayOffset,
				$"{Strings.AlarmSuggestionFourDays} ({dateFormatString})");
			yield return new SelectionValueListFieldType.PossibleValue(10080 - wholeDayOffset,
				$"{Strings.AlarmSuggestionOneWeek} ({dateFormatString})");
			yield return new SelectionValueListFieldType.PossibleValue(20160 - wholeDayOffset,
				$"{Strings.AlarmSuggestionTwoWeeks} ({dateFormatString})");
		}

		/// <summary>
		/// Whole days as minutes, with 1440 per day: 1, 2, 3 and 4 days, then 7 and 14 days.
		/// </summary>
		private IEnumerable<SelectionValueListFieldType.IPossibleValue> CreateWholeDaySuggestions()
		{
			yield return new SelectionValueListFieldType.PossibleValue(1440, Strings.AlarmSuggestionOneDay);
			yield return new SelectionValueListFieldType.PossibleValue(2880, Strings.AlarmSuggestionTwoDays);
			yield return new SelectionValueListFieldType.PossibleValue(4320, Strings.AlarmSuggestionThreeDays);
			yield return new SelectionValueListFieldType.PossibleValue(5760, Strings.AlarmSuggestionFourDays);
			yield return new SelectionValueListFieldType.PossibleValue(10080, Strings.AlarmSuggestionOneWeek);
			yield return new SelectionValueListFieldType.PossibleValue(20160, Strings.AlarmSuggestionTwoWeeks);
		}

		public override SelectionValueListFieldType.IPossibleValue CreateCustomValue(object databaseValue)
		{
			return CreateRelativeAlarmCustomPossibleValue(databaseValue);
		}

		private SelectionValueListFieldType.IPossibleValue CreateRelativeAlarmCustomPossibleValue(object databaseValue)
		{
			// Non-int values and counts below 1 keep their original value and get an empty label.
			if (!(databaseValue is int minutes) || minutes < 1)
			{
				return SelectionValueListFieldType.PossibleValue.CreateCustom(databaseValue, string.Empty);
			}

			var result = new StringBuilder();
			// Example: 1500 minutes gives TotalDays 1 (1.04 truncated), Days 1, Hours 1 and
			// Minutes 0, so the label is the one-day text, the one-hour text and the before
			// suffix, joined by spaces.
			RelativeAlarmDuration timeSpan = RelativeAlarmDuration.FromMinutes(minutes);
			AppendValue(timeSpan.Years, Strings.TimeUnitYearSingle, Strings.TimeUnitYearMultiple);
			AppendValue(timeSpan.Months, Strings.TimeUnitMonthSingle, Strings.TimeUnitMonthMultiple);
			AppendValue(timeSpan.Weeks, Strings.TimeUnitWeekSingle, Strings.TimeUnitWeekMultiple);
			AppendValue(timeSpan.Days, Strings.TimeUnitDaySingle, Strings.TimeUnitDayMultiple);
			AppendValue(timeSpan.Hours, Strings.TimeUnitHourSingle, Strings.TimeUnitHourMultiple);
			AppendValue(timeSpan.Minutes, Strings.TimeUnitMinuteSingle, Strings.TimeUnitMinuteMultiple);
			// Since minutes is at least 1, at least one unit is non-zero, so the builder already
			// holds text before this separator and the suffix.
			result.Append(" ");
			result.Append(Strings.TimeUnitSuffixBefore);

			return SelectionValueListFieldType.PossibleValue.CreateCustom(minutes, result.ToString());

			// Skips zero units and puts a space only between parts. A count of 1 uses the singular
			// string as it is; larger counts go through string.Format with the count.
			void AppendValue(int value, string singularFormat, string pluralFormat)
			{
				if (value <= 0)
				{
					return;
				}

				if (result.Length > 0)
				{
					result.Append(" ");
				}

				result.Append(value == 1 ? singularFormat : string.Format(pluralFormat, value));
			}
		}

		/// <summary>
		/// Splits the whole days using 365-day years, then 30-day months from the remainder, then
		/// 7-day weeks, leaving the rest as days. For example, 400 days gives 1 year, then 35 % 30
		/// leaves 1 month with 5 days left over, which gives 0 weeks and 5 days.
		/// </summary>
		private class RelativeAlarmDuration
		{
			private const int DAYS_PER_YEAR = 365;
			private const int DAYS_PER_MONTH = 30;
			private const int DAYS_PER_WEEK = 7;

			private readonly TimeSpan _timeSpan;

			public static RelativeAlarmDuration FromMinutes(int minutes)
			{
				return new RelativeAlarmDuration(TimeSpan.FromMinutes(minutes));
			}

			private RelativeAlarmDuration(TimeSpan timeSpan)
			{
				_timeSpan = timeSpan;
			}

			/// <summary>
			/// The cast truncates the fractional day, so the leftover hours and minutes are
			/// reported only by Hours and Minutes.
			/// </summary>
			private int TotalDays => (int)_timeSpan.TotalDays;
			public int Years => TotalDays / DAYS_PER_YEAR;
			public int Months => TotalDays % DAYS_PER_YEAR / DAYS_PER_MONTH;
			public int Weeks => TotalDays % DAYS_PER_YEAR % DAYS_PER_MONTH / DAYS_PER_WEEK;
			public int Days => TotalDays % DAYS_PER_YEAR % DAYS_PER_MONTH % DAYS_PER_WEEK;
			/// <summary>
			/// These are TimeSpan components (0 to 23 and 0 to 59), not totals, so they do not
			/// overlap with the day-based units.
			/// </summary>
			public int Hours => _timeSpan.Hours;
			public int Minutes => _timeSpan.Minutes;
		}

		/// <summary>
		/// Receives the dependent fields so that a factory's predicate can base its decision on
		/// other field values, such as WholeDay.
		/// </summary>
		private delegate bool RelativeAlarmSupportsFractionalValuesDelegate(IDependentFields dependentFields);
	}
}
