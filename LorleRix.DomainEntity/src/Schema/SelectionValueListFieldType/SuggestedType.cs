using System.Collections.Generic;

namespace LorleRix.DomainEntity.Schema.SelectionValueListFieldType
{
	/// <summary>
	/// Represents a suggested type.
	/// </summary>
	public class SuggestedType : SuggestedValueWithMandatoryFields
	{
		/// <summary>
		/// Database value: Type value.
		/// </summary>
		public string TypeValue => GetDatabaseValue<string>();

		/// <summary>
		/// Suggested statuses.
		/// </summary>
		public IEnumerable<SuggestedStatus> Statuses { get; }

		/// <summary>
		/// Instantiates a <see cref="SuggestedType"/>.
		/// </summary>
		/// <param name="typeValue">Suggested type database value.</param>
		/// <param name="databaseLanguageTypeValue">Suggested type display language value.</param>
		/// <param name="statuses">List of suggested statuses.</param>
		/// <param name="mandatoryFields">List of suggested type mandatory fields (optional).</param>
		public SuggestedType(string typeValue, string databaseLanguageTypeValue, IEnumerable<SuggestedStatus> statuses, FieldName[] mandatoryFields = null)
			: base(typeValue, null, null, databaseLanguageTypeValue, mandatoryFields)
		{
			// The sequence is stored as given and not copied. If it is null, the SuggestedTypes
			// indexer yields an empty sequence for this type.
			Statuses = statuses;
		}
	}
}
