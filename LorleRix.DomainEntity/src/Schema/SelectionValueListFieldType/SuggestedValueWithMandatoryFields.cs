namespace LorleRix.DomainEntity.Schema.SelectionValueListFieldType
{
	/// <summary>
	/// This is the shared base of SuggestedType and SuggestedStatus, adding fields that must be
	/// filled when the value is chosen.
	/// </summary>
	public abstract class SuggestedValueWithMandatoryFields : PossibleValue
	{
		/// <summary>
		/// List of mandatory fields.
		/// </summary>
		public FieldName[] MandatoryFields { get; }

		/// <summary>
		/// Is there at least one mandatory field.
		/// </summary>
		public bool HasMandatoryFields
		{
			// A null array and an empty array both count as having no mandatory fields.
			get { return MandatoryFields != null && MandatoryFields.Length > 0; }
		}

		protected SuggestedValueWithMandatoryFields(object databaseValue, object displayValue = null, string displayId = null, 
			object databaseLanguageValue = null, FieldName[] mandatoryFields = null) : 
			base(databaseValue, displayValue, displayId, databaseLanguageValue)
		{
			// The array is kept by reference, so changes made through the caller's array show
			// here.
			MandatoryFields = mandatoryFields;
		}
	}
}
