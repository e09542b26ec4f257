/*
 * Variant of the enum script object that exposes only member names and returns names instead of
 * ints, so both "Red" and its numeric text yield "Red".
 */
using System;
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Scripting.Interop
{
	[ScriptObjectWithUndefinedProperties]
	public sealed class StringEnumScriptObject<T> : EnumScriptObject
		where T : struct, Enum
	{
		protected override IEnumerable<string> GetEnumNames()
		{
			return Enum.GetNames(typeof(T));
		}

		protected override bool TryGetEnumValue(string name, out object value)
		{
			value = null;
			if (Enum.TryParse(name, out T result))
			{
				// GetName returns null for a parsed number with no member, which makes the lookup
				// fail and yield Undefined.
				value = Enum.GetName(typeof(T), result);
			}

			return value != null;
		}
	}
}
