/*
 * Computes a document's summary line. Mail-merge documents show their mail-merge subject; every
 * other document, including one with no type, shows its file type.
 */
using System;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
	[VirtualFieldHandler]
	public class DocumentSummaryDescriptionFieldHandler : ComputedFieldHandler<string>
	{
		public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Document;

		public override FieldName FieldName => new FieldName("SUMMARYDESCRIPTION");

		public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(FieldNames.Document.Type, FieldNames.Document.FileType, new FieldName("GWMAILMERGESUBJECT"));

		public override void ExtendFieldDefinition(FieldDefinition fieldDefinition,
			ObjectTypeDefinition objectTypeDefinition)
		{
			fieldDefinition.DisplayName = Strings.FieldTitleDescription;
		}

		protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
		{
			var documentType = dependentFields.GetValue<string>(FieldNames.Document.Type);

			// The comparison is case-insensitive, so "mailmerge" matches too; a null type fails
			// it.
			if (string.Equals("MAILMERGE", documentType, StringComparison.OrdinalIgnoreCase))
			{
				return dependentFields.GetValue<string>(new FieldName("GWMAILMERGESUBJECT"));
			}

			// May return null or empty when the file type is unset, since no fallback is applied.
			return dependentFields.GetValue<string>(FieldNames.Document.FileType);
		}
	}
}
