/*
 * Produces a localized description of an address's birthday relative to the provider's current
 * date. The birthday is moved into the current year and classified as today, upcoming or past. The
 * upcoming or past helper then picks a wording by day distance. The constructor flag forces the
 * upcoming wording even after this year's birthday has passed.
 */
using VelreRa.Util;
using System;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
	public sealed class BirthdayDescriptionFieldHandler
		: ComputedFieldHandler<string>
	{
		public static readonly FieldName DescriptionFieldName = new FieldName("BIRTHDAY_DESCRIPTION");

		public override ObjectTypeName ObjectTypeName { get; } = ObjectTypeNames.Address;

		public override FieldName FieldName { get; } = DescriptionFieldName;

		private DateTime Today => _dateTimeInfoProvider.Today;

		public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(FieldNames.Address.Birthday);

		private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
		private readonly bool _formatAsUpcoming;

		public BirthdayDescriptionFieldHandler(IDateTimeInfoProvider dateTimeInfoProvider, bool formatAsUpcoming)
		{
			_dateTimeInfoProvider = dateTimeInfoProvider;
			_formatAsUpcoming = formatAsUpcoming;
		}

		public override void ExtendFieldDefinition(FieldDefinition fieldDefinition,
			ObjectTypeDefinition objectTypeDefinition)
		{
			fieldDefinition.DisplayName = Strings.FieldTitleDescription;
		}

		protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
		{
			DateTime? dateTime = dependentFields.GetValue<DateTime?>(FieldNames.Address.Birthday);
			return GetDescription(dateTime);
		}

		private string GetDescription(DateTime? dateTime)
		{
			if (!dateTime.HasValue)
				return string.Empty;

			// Clamps the day to the month's length in the current year, so a 29 February birthday
			// becomes 28 February in a non-leap year.
			int day = Math.Min(dateTime.Value.Day, DateTime.DaysInMonth(Today.Year, dateTime.Value.Month));
			var birthday = new DateTime(Today.Year, dateTime.Value.Month, day);

			if (birthday.Date == Today)
				return Strings.BirthdayListDescriptionToday;

			// With the flag set, a birthday that has already passed goes to the future helper with
			// a negative count, such as -3. That count matches none of the short ranges, so it
			// gets the day-and-month wording.
			return _formatAsUpcoming || (birthday > Today)
				? GetDescriptionForBirthdayInFuture(birthday)
				: GetDescriptionForBirthdayInPast(birthday);
		}

		private string GetDescriptionForBirthdayInFuture(DateTime birthday)
		{
			int daysInFuture = (birthday - Today).Days;

			if (daysInFuture == 1)
				return Strings.BirthdayListDescriptionTomorrow;

			if (daysInFuture == 2)
				return Strings.BirthdayListDescriptionDayAfterTomorrow;

			// Three to eight days ahead get the count wording; anything further away, or negative,
			// gets the day-and-month wording.
			if ((daysInFuture > 2) && (daysInFuture <= 8))
				return string.Format(Strings.BirthdayListDescriptionAUpToSevenDaysInTheFuture, daysInFuture);

			return string.Format(Strings.BirthdayListDescriptionMoreThanSevenDaysInTheFuture, birthday.Day,
				birthday.Month);
		}

		private string GetDescriptionForBirthdayInPast(DateTime birthday)
		{
			// A distance of one is yesterday, up to eight uses the count wording, and anything
			// beyond that uses day and month.
			int daysInPast = Math.Abs((Today - birthday).Days);

			if (daysInPast == 1)
				return Strings.BirthdayListDescriptionYesterday;

			if (daysInPast <= 8)
				return string.Format(Strings.BirthdayListDescriptionUpToSevenDaysAgo, daysInPast);

			return string.Format(Strings.BirthdayListDescriptionMoreThanSevenDaysAgo, birthday.Day,
				birthday.Month);
		}
	}
}
