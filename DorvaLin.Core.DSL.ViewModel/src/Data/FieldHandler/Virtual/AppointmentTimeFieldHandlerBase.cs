/*
 * Appointment date-time fields whose stored value is read and written differently when the
 * appointment's WholeDay flag is set. GetValue and SetValue pass a value through untouched unless
 * WholeDay is true and the value is non-null. In that case subclasses convert it with the two
 * abstract methods, using the shift helpers. OnDependencyChanged rewrites the stored value when
 * WholeDay is toggled during editing, so the value matches the new flag.
 */
using System;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
	public abstract class AppointmentTimeFieldHandlerBase
		: DatabaseReplacingFieldHandler<DateTime?>
	{
		public sealed override ObjectTypeName ObjectTypeName => ObjectTypeNames.Appointment;

		public sealed override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(FieldNames.Appointment.WholeDay);

		protected override DateTime? GetValue(IFieldHandlerField field)
		{
			// A missing WholeDay value counts as false.
			bool wholeDay = field.DependentFields.GetValue<bool?>(FieldNames.Appointment.WholeDay) ?? default(bool);
			DateTime? databaseValue = GetDatabaseValue(field);

			if (!wholeDay || databaseValue == null)
				return databaseValue;

			return GetWholeDayValue(field, databaseValue.Value);
		}

		/// <summary>
		/// This is a hook for subclasses; by default it just delegates to
		/// ConvertFromWholeDayDatabaseValue.
		/// </summary>
		protected virtual DateTime? GetWholeDayValue(IFieldHandlerField field, DateTime databaseDateTime)
		{
			return ConvertFromWholeDayDatabaseValue(databaseDateTime);
		}

		protected override void SetValue(IFieldHandlerField field, DateTime? value)
		{
			bool wholeDay = field.DependentFields.GetValue<bool?>(FieldNames.Appointment.WholeDay) ?? default(bool);
			DateTime? databaseValue = value;

			if (wholeDay && value != null)
			{
				databaseValue = ConvertToWholeDayDatabaseValue(value.Value);
			}

			SetDatabaseValue(field, databaseValue, false);
		}

		protected abstract DateTime ConvertFromWholeDayDatabaseValue(DateTime databaseDateTime);

		protected abstract DateTime ConvertToWholeDayDatabaseValue(DateTime dateTime);

		protected DateTime ShiftUtcMidnightToLocalMidnight(DateTime dateTime)
		{
			// Keeps the UTC clock reading but labels it Local: in a UTC+2 zone, a local 02:00
			// becomes 00:00 local.
			return DateTime.SpecifyKind(dateTime.ToUniversalTime(), DateTimeKind.Local);
		}

		protected DateTime ShiftLocalMidnightToUtcMidnight(DateTime dateTime)
		{
			// This is the inverse of the shift above: in a UTC+2 zone, 00:00 read as UTC comes
			// back as 02:00 local.
			return DateTime.SpecifyKind(dateTime, DateTimeKind.Utc).ToLocalTime();
		}

		public override void OnDependencyChanged(IFieldHandlerField field, DependentDataType changedDependencyType,
			ValueChangedEventArgs dependentFieldValueChangedEventArgs)
		{
			// Reacts only while editing, and only to a change of the WholeDay field itself that
			// carries an old value.
			if (!field.Editing || (changedDependencyType != DependentDataType.Field) ||
				(dependentFieldValueChangedEventArgs.FieldName != FieldNames.Appointment.WholeDay) ||
				!dependentFieldValueChangedEventArgs.HasOldValue)
				return;

			bool wholeDayOldValue = dependentFieldValueChangedEventArgs.GetOldValue<bool?>() ?? default(bool);
			bool wholeDayNewValue = field.DependentFields.GetValue<bool?>(FieldNames.Appointment.WholeDay) ?? default(bool);

			if (wholeDayOldValue == wholeDayNewValue)
				return;

			DateTime? dateTime = GetDatabaseValue(field);

			if (dateTime == null)
				return;

			DateTime databaseValue = dateTime.Value;

			DateTime newValue;
			bool setTimePartFromNewValue;

			if (wholeDayOldValue)
			{
				// Flag WholeDay is now removed, continue as if the request was issued this way
				newValue = ConvertFromWholeDayDatabaseValue(databaseValue);
				setTimePartFromNewValue = false;
			}
			else
			{
				// Flag WholeDay is now set
				newValue = ConvertToWholeDayDatabaseValue(databaseValue);
				setTimePartFromNewValue = !databaseValue.TimeOfDay.Equals(TimeSpan.Zero);
			}

			// When WholeDay is turned off, the last argument is true. When it is turned on, the
			// last argument is true only if the stored time was exactly midnight.
			SetDatabaseValue(field, newValue, !setTimePartFromNewValue);
		}
	}
}
