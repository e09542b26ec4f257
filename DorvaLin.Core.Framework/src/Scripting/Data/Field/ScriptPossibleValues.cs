using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Scripting.Interop;
using DorvaLin.Core.Framework.Scripting.Interop.Iteration;

namespace DorvaLin.Core.Framework.Scripting.Data.Field
{
	/// <summary>
	/// Represents a script object which contains possible values.
	/// </summary>
	/// <seealso cref="ScriptObjectBase" />
	/// <seealso cref="IIterableScriptObject" />
	[ScriptObjectWithUndefinedProperties(CacheUndefinedProperties = true)]
	public class ScriptPossibleValues : ScriptObjectBase, IIterableScriptObject
	{
		/// <summary>
		/// Gets the values.
		/// </summary>
		/// <value>
		/// The values.
		/// </value>
		public ScriptPossibleValue[] Values { get; }

		/// <summary>
		/// Initializes a new instance of the <see cref="ScriptPossibleValues"/> class.
		/// </summary>
		/// <param name="scriptPossibleValues">The script possible values.</param>
		public ScriptPossibleValues(ScriptPossibleValue[] scriptPossibleValues)
		{
			// A null array is replaced by an empty one, so iteration and lookup always work.
			Values = scriptPossibleValues ?? new ScriptPossibleValue[0];
		}

		/// <inheritdoc />
		public override IEnumerable<string> GetUndefinedPropertyNames()
		{
			// Each display id is exposed as a script property name; a null PossibleValue would
			// throw here.
			return Values.Select(scriptPossibleValue => scriptPossibleValue.PossibleValue.DisplayId);
		}

		/// <inheritdoc />
		public override object GetUndefinedPropertyValue(string propertyName)
		{
			ScriptPossibleValue result = FindPossibleValue(propertyName);
			// An unknown id gives the script undefined rather than null.
			if (result == null)
				return ScriptValues.Undefined;

			return result;
		}

		#region IIterableScriptObject Members

		/// <inheritdoc />
		public IEnumerable GetEnumerable()
		{
			return Values;
		}

		#endregion

		/// <summary>
		/// Finds the possible value with the specified id.
		/// </summary>
		/// <param name="displayId">The display id.</param>
		/// <returns>The possible value.</returns>
		public ScriptPossibleValue FindPossibleValue(string displayId)
		{
			// Lookup ignores case, so with ids differing only in case the first in array order is
			// returned.
			return Values.FirstOrDefault(value => string.Equals(value.PossibleValue.DisplayId, displayId, StringComparison.OrdinalIgnoreCase));
		}
	}
}
