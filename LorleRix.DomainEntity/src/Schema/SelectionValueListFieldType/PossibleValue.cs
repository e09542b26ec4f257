using System;
using VelreRa.Util;

namespace LorleRix.DomainEntity.Schema.SelectionValueListFieldType
{
	/// <summary>
	/// Represents a possible value for a selection or valuelist field.
	/// </summary>
	public class PossibleValue : IPossibleValue
	{
		/// <summary>
		/// The database value is the stored form. The other two fields are optional overrides, and
		/// when null every getter and comparison falls back to the database value.
		/// </summary>
		private readonly object _databaseValue;
		private readonly object _databaseLanguageValue;
		private readonly object _displayValue;

		/// <summary>
		/// This is set to true only through CreateCustom; the public constructor always leaves it
		/// false.
		/// </summary>
		public bool IsCustom { get; private set; }

		/// <summary>
		/// Display identifier (database language table ID).
		/// </summary>
		public string DisplayId { get; }

		/// <summary>
		/// Is database language value different from database raw value.
		/// </summary>
		public bool HasDatabaseLanguageValue
		{
			// Null means there is no separate language value. GetDatabaseLanguageValue and
			// DatabaseLanguageValueEquals then use the database value instead.
			get { return _databaseLanguageValue != null; }
		}

		/// <summary>
		/// Creates a possible value as custom.
		/// </summary>
		/// <param name="databaseValue">Database value.</param>
		/// <param name="displayValue">Display value (if different from database value).</param>
		/// <returns></returns>
		public static IPossibleValue CreateCustom(object databaseValue, object displayValue = null)
		{
			return new PossibleValue(databaseValue, displayValue)
			{
				IsCustom = true
			};
		}

		/// <summary>
		/// Instantiates a <see cref="PossibleValue"/>.
		/// </summary>
		/// <param name="databaseValue">Database value.</param>
		/// <param name="displayValue">Display value (if different from database value).</param>
		/// <param name="displayId">Database language item ID.</param>
		/// <param name="databaseLanguageValue">Database language value (if different from database value).</param>
		public PossibleValue(object databaseValue, object displayValue = null, string displayId = null, object databaseLanguageValue = null)
		{
			_databaseValue = databaseValue;
			_displayValue = displayValue;
			DisplayId = displayId;
			_databaseLanguageValue = databaseLanguageValue;
		}

		private object GetDisplayValue()
		{
			// A value created without a display value shows and compares by its stored form.
			return _displayValue ?? _databaseValue;
		}

		public T GetDatabaseValue<T>()
		{
			return _databaseValue.GetObjectValue<T>();
		}

		public T GetDatabaseLanguageValue<T>()
		{
			if (_databaseLanguageValue != null)
			{
				return _databaseLanguageValue.GetObjectValue<T>();
			}
			return GetDatabaseValue<T>();
		}

		public T GetDisplayValue<T>()
		{
			return GetDisplayValue().GetObjectValue<T>();
		}

		public bool DatabaseValueEquals<T>(T databaseValue)
		{
			return ValuesEqual(_databaseValue, databaseValue);
		}

		public bool DatabaseLanguageValueEquals<T>(T databaseLanguageValue)
		{
			if (HasDatabaseLanguageValue)
			{
				return ValuesEqual(_databaseLanguageValue, databaseLanguageValue);
			}
			return DatabaseValueEquals(databaseLanguageValue);
		}

		public bool DisplayValueEquals<T>(T displayValue)
		{
			return ValuesEqual(GetDisplayValue(), displayValue);
		}

		/// <summary>
		/// Two strings are compared ignoring case. A stored string also matches an int argument by
		/// its text, so "5" equals 5. A stored int against the string "5" falls through to Equals
		/// and does not match.
		/// </summary>
		private static bool ValuesEqual<T>(object thisValue, T otherValue)
		{
			// ReSharper disable SpecifyStringComparison
			if (thisValue is string && otherValue is string)
			{
				// Strings compared ignoring case.
				return ((string) thisValue).Equals((string) (object) otherValue, StringComparison.OrdinalIgnoreCase);
			}
			if (thisValue is string && otherValue is int)
			{
				return ((string) thisValue).Equals(((int) (object) otherValue).ToString(), StringComparison.OrdinalIgnoreCase);
			}
			// ReSharper restore SpecifyStringComparison
			return Equals(thisValue, otherValue);
		}

		public bool DisplayValueOfType<T>()
		{
			return GetDisplayValue() is T;
		}

		#region Equality

		public bool Equals(IPossibleValue other)
		{
			if (other == null)
			{
				return false;
			}
			// The exact runtime type must match, so a SuggestedStatus never equals a plain
			// PossibleValue holding the same values.
			if (other.GetType() != GetType())
			{
				return false;
			}
			var otherValue = (PossibleValue)other;
			// IsCustom and DisplayId take no part in equality. Strings are compared
			// case-sensitively here, unlike in ValuesEqual.
			return Equals(_databaseValue, otherValue._databaseValue)
				&& Equals(_databaseLanguageValue, otherValue._databaseLanguageValue)
				&& Equals(_displayValue, otherValue._displayValue);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
			{
				return false;
			}
			if (ReferenceEquals(this, obj))
			{
				return true;
			}
			if (obj.GetType() != GetType())
			{
				return false;
			}
			return Equals((PossibleValue)obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// This combines the same three fields that Equals uses, so equal values always
				// hash alike.
				var hashCode = _databaseValue != null ? _databaseValue.GetHashCode() : 0;
				hashCode = (hashCode * 397) ^ (_databaseLanguageValue != null ? _databaseLanguageValue.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (_displayValue != null ? _displayValue.GetHashCode() : 0);
				return hashCode;
			}
		}

		#endregion
	}
}
