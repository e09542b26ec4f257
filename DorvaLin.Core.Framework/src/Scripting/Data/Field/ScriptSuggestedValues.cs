/*
 * Presents a field's possible values to scripts both as dynamic properties and as an iterable.
 * Only entries whose database-language value is not null are kept, and they are captured once at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Scripting.Interop;
using DorvaLin.Core.Framework.Scripting.Interop.Iteration;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.Framework.Scripting.Data.Field
{
	[ScriptObjectWithUndefinedProperties]
	public class ScriptSuggestedValues : ScriptObjectBase, IIterableScriptObject
	{
		public ScriptSuggestedValues(IEnumerable<IPossibleValue> possibleValues)
		{
			Values = possibleValues.Where(possibleValue => possibleValue.GetDatabaseLanguageValue<object>() != null).Select(possibleValue => new ScriptPossibleValue(possibleValue)).ToArray();
		}

		public ScriptPossibleValue[] Values { get; }

		public override IEnumerable<string> GetUndefinedPropertyNames()
		{
			// Names are the database-language values converted with Convert.ToString. Unlike the
			// tree version, they are not de-duplicated.
			return Values.Select(scriptPossibleValue => scriptPossibleValue.PossibleValue.GetDatabaseLanguageValue<object>()).Select(Convert.ToString);
		}

		public override object GetUndefinedPropertyValue(string databaseLanguageValue)
		{
			var value = Values.FirstOrDefault(value_ => value_.PossibleValue.DatabaseLanguageValueEquals(databaseLanguageValue));
			if (value == null)
			{
				return ScriptValues.Undefined;
			}
			// A match returns the database value, not the database-language value used as the
			// property name.
			return value.PossibleValue.GetDatabaseValue<object>();
		}

		public System.Collections.IEnumerable GetEnumerable()
		{
			// Each item is a two-element array: the database-language value first, then the
			// database value.
			return Values.Select(value => new object[] { value.PossibleValue.GetDatabaseLanguageValue<object>(), value.PossibleValue.GetDatabaseValue<object>() });
		}
	}
}
