namespace LorleRix.DomainEntity.Schema.SelectionValueListFieldType
{
	/// <summary>
	/// Represents a suggested status for a <see cref="SuggestedType"/>.
	/// </summary>
	public class SuggestedStatus : SuggestedValueWithMandatoryFields
	{
		/// <summary>
		/// Instantiates a <see cref="SuggestedStatus"/>.
		/// </summary>
		/// <param name="statusValue">Suggested status database value.</param>
		/// <param name="databaseLanguageStatusValue">Suggested status display language value (optional).</param>
		/// <param name="mandatoryFields">List of suggested status mandatory fields (optional).</param>
		public SuggestedStatus(string statusValue, string databaseLanguageStatusValue = null, FieldName[] mandatoryFields = null)
			: base(statusValue, null, null, databaseLanguageStatusValue, mandatoryFields)
		{
		}
	}
}
