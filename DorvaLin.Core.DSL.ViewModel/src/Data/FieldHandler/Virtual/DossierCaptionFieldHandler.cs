/*
 * Supplies a dossier's default caption from its keyword field, returning an empty string instead
 * of null when the helper gives null.
 */
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
	public class DossierCaptionFieldHandler
		:SummaryObjectFieldHandler
	{
		public override FieldName FieldName => FieldNames.DefaultCaption;

		public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
		{
			fieldDefinition.DisplayName = Strings.FieldTitleCaption;
		}

		protected override string GetValue(IDataObject dataObject)
		{
			return GetStringFieldValue(dataObject, FieldNames.Dossier.Keyword) ?? string.Empty;
		}
	}
}
