/*
 * Exposes an enum's members to scripts as undefined properties: a lookup first tries the key as a
 * numeric string mapped back to its member name, then as a member name parsed to its int, and
 * otherwise yields Undefined. For an enum with Red = 2, "2" gives "Red" and "Red" gives 2.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorvaLin.Core.Framework.Scripting.Interop
{
	public abstract class EnumScriptObject : ScriptObjectBase
	{
		protected abstract IEnumerable<string> GetEnumNames();

		protected abstract bool TryGetEnumValue(string name, out object value);

		public override IEnumerable<string> GetUndefinedPropertyNames()
		{
			return GetEnumNames();
		}

		public override object GetUndefinedPropertyValue(string propertyName)
		{
			if (TryGetEnumName(propertyName, out string name))
			{
				return name;
			}

			if (TryGetEnumValue(propertyName, out object value))
			{
				return value;
			}

			return ScriptValues.Undefined;
		}

		protected virtual bool TryGetEnumName(string value, out string name)
		{
			name = null;
			return false;
		}
	}

	[ScriptObjectWithUndefinedProperties]
	public sealed class EnumScriptObject<T> : EnumScriptObject
		where T : struct, Enum
	{
		private readonly Dictionary<string, string> _valueNameMapping = new Dictionary<string, string>();

		public EnumScriptObject()
		{
			foreach (var value in Enum.GetValues(typeof(T)))
			{
				// Keys are the decimal text of each int value, so "2" matches here but "02" does
				// not and falls through to TryGetEnumValue.
				_valueNameMapping[$"{Convert.ToInt32(value)}"] = Enum.GetName(typeof(T), value);
			}
		}

		protected override IEnumerable<string> GetEnumNames()
		{
			// Listing both the numeric keys and the names lets scripts enumerate either form.
			return _valueNameMapping.Keys.Union(Enum.GetNames(typeof(T)));
		}

		protected override bool TryGetEnumName(string value, out string name)
		{
			return _valueNameMapping.TryGetValue(value, out name);
		}

		protected override bool TryGetEnumValue(string name, out object value)
		{
			value = null;
			if (Enum.TryParse(name, out T result))
			{
				value = Convert.ToInt32(result);
			}

			return value != null;
		}
	}
}
