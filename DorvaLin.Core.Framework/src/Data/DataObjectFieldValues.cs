/*
 * Holds a map from field names to values that offers no setters, and new instances are made
 * through the nested Builder. A null dictionary stands for "no values", and Empty shares that
 * state. Builder(values) copies the source dictionary, so values added to it do not change the
 * instance it was copied from.
 */
using System.Collections.Generic;
using System.Linq;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data
{
	public class DataObjectFieldValues
	{
        private readonly Dictionary<FieldName, object> _fieldValues;

		public static DataObjectFieldValues Empty { get; } = new DataObjectFieldValues(null);

		/// <summary>
		/// Gives an empty sequence rather than null when no values were ever set.
		/// </summary>
		public IEnumerable<KeyValuePair<FieldName, object>> Values => _fieldValues ?? Enumerable.Empty<KeyValuePair<FieldName, object>>();

		private DataObjectFieldValues(Dictionary<FieldName, object> fieldValues)
		{
			_fieldValues = fieldValues;
		}

		public bool TryGetValue(FieldName fieldName, out object fieldValue)
		{
			if (_fieldValues != null && _fieldValues.TryGetValue(fieldName, out fieldValue))
			{
				return true;
			}

			fieldValue = null;
			return false;
		}

		public class Builder
		{
			private Dictionary<FieldName, object> _fieldValues;

			public Builder()
			{
			}

			public Builder(DataObjectFieldValues values)
			{
				if (values._fieldValues != null)
				{
					_fieldValues = new Dictionary<FieldName, object>(values._fieldValues);
				}
			}

			public Builder WithFieldValue(FieldName fieldName, object value)
			{
				// The dictionary is created only on the first value, so a builder given no values
				// builds an instance backed by null, like Empty.
				if (_fieldValues == null)
				{
					_fieldValues = new Dictionary<FieldName, object>();
				}

				// The indexer overwrites, so setting the same field twice keeps the last value.
				_fieldValues[fieldName] = value;
				return this;
			}

			public DataObjectFieldValues Build()
			{
				return new DataObjectFieldValues(_fieldValues);
			}
		}
	}
}
