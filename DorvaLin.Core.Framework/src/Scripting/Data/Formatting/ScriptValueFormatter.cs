using System;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using DorvaLin.Core.Framework.Data.Formatting.Number;
using DorvaLin.Core.Framework.Scripting.Data.GroupedValue;
using DorvaLin.Core.Framework.Scripting.Data.UngroupedValue;
using LorleRix.DomainEntity;
using static DorvaLin.Core.Framework.Scripting.Interop.ScriptValues;

namespace DorvaLin.Core.Framework.Scripting.Data.Formatting
{
	/// <summary>
	/// Represents a value formatter.
	/// </summary>
	public class ScriptValueFormatter : IScriptValueFormatter
	{
		/// <summary>
		/// The number formatter.
		/// </summary>
		private readonly INumberFormatter _numberFormatter;

		/// <summary>
		/// The date formatter.
		/// </summary>
		private readonly IDateFormatter _dateFormatter;

		/// <summary>
		/// Initializes a new instance of the <see cref="ScriptValueFormatter" /> class.
		/// </summary>
		/// <param name="numberFormatter">The number formatter.</param>
		/// <param name="dateFormatter">The date formatter.</param>
		public ScriptValueFormatter(INumberFormatter numberFormatter, IDateFormatter dateFormatter)
		{
			_numberFormatter = numberFormatter;
			_dateFormatter = dateFormatter;
		}

		/// <inheritdoc />
		public string Format(ScriptUngroupedValueResult value, string customUnit)
		{
			// A null result yields an empty string rather than null, so callers can concatenate
			// without checks.
			if (value == null)
				return string.Empty;

			// A server-supplied display text wins over any local formatting, and the unit is then
			// not appended either.
			if (!string.IsNullOrEmpty(value.Value?.Display))
				return value.Value.Display;

			// Raw may be null here; FormatObjectValue then returns an empty string and ApplyUnit
			// keeps it empty, so no lone unit is shown.
			string result = FormatObjectValue(value.Value?.Raw, value.Formatting);
			return ApplyUnit(result, value.Formatting, customUnit);
		}

		/// <inheritdoc />
		public string Format(ScriptGroupedValue value, ScriptValueFormatOptions formatOptions)
		{
			if (value == null)
				return string.Empty;

			// As with ungrouped values, a non-empty Display is returned as is, without unit.
			if (!string.IsNullOrEmpty(value.Display))
				return value.Display;

			string result = FormatObjectValue(value.Raw, formatOptions);
			// An empty result means the raw value was null or of an unhandled type; the numeric
			// value is then used as a fallback.
			if (string.IsNullOrEmpty(result))
			{
				// Raw value is possibly decimal - use numeric value to include all relevant decimal fields (Plan Amount/Work)
				if (value.Numeric != null)
					result = FormatDecimalValue(value.Numeric.Value, formatOptions);
			}

			// No fetch-defined unit exists for grouped values, so only the unit from the format
			// options can apply.
			return ApplyUnit(result, formatOptions);
		}

		/// <summary>
		/// Formats an object value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="formatOptions">The optional value format options.</param>
		/// <returns>The formatted value.</returns>
		private string FormatObjectValue(object value, ScriptValueFormatOptions formatOptions)
		{
			// Order matters only in that each case matches one exact runtime type; an unlisted
			// type falls through to an empty string.
			switch (value)
			{
				case DateValue _:
					return FormatDateValue(((DateValue)value).Value, formatOptions);

				case BigNumberValue _:
					return FormatDecimalValue(((BigNumberValue)value).Value, formatOptions);

				case int _:
					// Integers ignore DecimalPlaces and always use the integer options.
					return _numberFormatter.Format((int)value, new IntegerFormatOptions(true));

				case long _:
					return _numberFormatter.Format((long)value, new IntegerFormatOptions(true));

				case float _:
				case double _:
					// Converting a float or double to decimal throws OverflowException for values
					// beyond the decimal range, and for NaN or infinity.
					return FormatDecimalValue((decimal)Convert.ChangeType(value, typeof(decimal)), formatOptions);

				case decimal _:
					return FormatDecimalValue((decimal)value, formatOptions);

				case bool _:
					return (bool)value ? Strings.FieldValueBooleanTrue : Strings.FieldValueBooleanFalse;

				case string _:
					return (string)value;
			}

			return string.Empty;
		}

		/// <summary>
		/// Formats a date value.
		/// </summary>
		/// <param name="value">The date value.</param>
		/// <param name="formatting">The value format options.</param>
		/// <returns>The formatted date value.</returns>
		private string FormatDateValue(DateTime value, ScriptValueFormatOptions formatting)
		{
			var formatOptions = default(DateTimeFormatOption);
			bool preferRelativeDays;

			// Time is dropped only when explicitly disabled and seconds were not requested, so
			// Seconds = true keeps the time even with Time = false.
			if (formatting?.DateFormat?.Time == false && formatting?.DateFormat?.Seconds != true)
				formatOptions |= DateTimeFormatOption.DateOnly;

			if (formatting?.DateFormat?.Date == false)
				formatOptions |= DateTimeFormatOption.TimeOnly;

			// With any date format given, seconds are shown only when explicitly requested;
			// without a date format the default is kept.
			if (formatting?.DateFormat != null && formatting.DateFormat.Seconds != true)
				formatOptions |= DateTimeFormatOption.NoSeconds;

			// Relative days are preferred unless explicitly disabled, including when no format
			// options are given.
			preferRelativeDays = formatting?.DateFormat?.PreferRelativeDay != false;
			return _dateFormatter.FormatDateTime(value, formatOptions, DateTimeFormatLength.Short, preferRelativeDays);
		}

		/// <summary>
		/// Formats a decimal value.
		/// </summary>
		/// <param name="value">The decimal value.</param>
		/// <param name="formatting">The value format options.</param>
		/// <returns>The formatted decimal.</returns>
		private string FormatDecimalValue(decimal? value, ScriptValueFormatOptions formatting)
		{
			return _numberFormatter.Format(value, options: new DecimalFormatOptions(formatting?.DecimalPlaces, false, false));
		}

		/// <summary>
		/// Applies the correct unit suffix.
		/// </summary>
		/// <param name="value">The formatted value.</param>
		/// <param name="formatting">The value format options which may contain the unit suffix.</param>
		/// <param name="unit">The fetch defined unit suffix.</param>
		/// <returns>The formatted value with unit suffix.</returns>
		private string ApplyUnit(string value, ScriptValueFormatOptions formatting, string unit = null)
		{
			if (string.IsNullOrEmpty(value))
				return string.Empty;

			// A unit from the format options overrides the fetch-defined one; for example "5" with
			// Unit "kg" and fetch unit "g" gives "5 kg".
			string selectedUnit = string.IsNullOrEmpty(formatting?.Unit) ? unit : formatting.Unit;
			return string.IsNullOrEmpty(selectedUnit) ? value : (value + " " + selectedUnit);
		}
	}
}
