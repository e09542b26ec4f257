using DorvaLin.Core.Framework.Scripting.Interop;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.Framework.Scripting.Data.Field
{
	/// <summary>
	/// Represents a possible selection value.
	/// </summary>
	/// <seealso cref="ScriptObjectBase" />
	public class ScriptPossibleValue : ScriptObjectBase
	{
		/// <summary>
		/// Gets the possible value.
		/// </summary>
		/// <value>
		/// The possible value.
		/// </value>
		public IPossibleValue PossibleValue { get; }

		/// <summary>
		/// Gets the display identifier.
		/// </summary>
		/// <value>
		/// The display identifier.
		/// </value>
		[ScriptObjectProperty("id")]
		public object DisplayId => PossibleValue?.DisplayId;

		/// <summary>
		/// Gets the display value.
		/// </summary>
		/// <value>
		/// The display value.
		/// </value>
		[ScriptObjectProperty("label")]
		public object DisplayValue => PossibleValue?.GetDisplayValue<object>();

		/// <summary>
		/// Initializes a new instance of the <see cref="ScriptPossibleValue" /> class.
		/// </summary>
		/// <param name="possibleValue">The possible value.</param>
		public ScriptPossibleValue(IPossibleValue possibleValue)
		{
			// May be null; DisplayId and DisplayValue then return null.
			PossibleValue = possibleValue;
		}
	}
}
