/*
 * Builds an icon URL for a document. Archive-style documents that have a file type get a file-type
 * icon. All others get an object-type icon, with the document type as subtype when one is present.
 */
using System;
using DorvaLin.Core.Framework.Common.Resources;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
	[VirtualFieldHandler]
	public class DocumentIconFieldHandler : ComputedFieldHandler<string>
	{
		public override ObjectTypeName ObjectTypeName => new ObjectTypeName("DOCUMENT");

		public override FieldName FieldName => new FieldName("ICON");

		public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(new FieldName("GWFILETYPE"), new FieldName("TYPE"));

		protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
		{
			string documentType = dependentFields.GetValue<string>(new FieldName("TYPE"));

			if (string.IsNullOrEmpty(documentType)
				|| string.Equals(documentType, "ARCHIVE", StringComparison.OrdinalIgnoreCase)
				)
			{
				// Special case of GroupWise and DMS Archive documents (type null or "ARCHIVE")
				var fileType = dependentFields.GetValue<string>(new FieldName("GWFILETYPE"));

				if (!string.IsNullOrEmpty(fileType))
				{
					// Keeps only the text after the last dot, so "report.PDF" gives "PDF"; a value
					// without a dot is used whole.
					int lastDotIndex = fileType.LastIndexOf('.');
					if (lastDotIndex >= 0)
						fileType = fileType.Substring(lastDotIndex + 1);

					return CrossIconUrls.CreateFileTypeIconUrl(fileType);
				}
			}

			// This is also reached for archive documents that lack a file type, in which case
			// "ARCHIVE" itself becomes the subtype.
			if (!string.IsNullOrEmpty(documentType))
				return CrossIconUrls.CreateObjectTypeIconUrl(dataObject.ObjectTypeName, documentType);

			return CrossIconUrls.CreateObjectTypeIconUrl(dataObject.ObjectTypeName, subType: null);
		}
	}
}
