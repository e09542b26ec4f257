/*
 * Builds a document's file-type label with an optional formatted size, as the label, then " (",
 * the size text and ")". The stored file type is mapped to a product name, an archive label or a
 * default format. The size is formatted with the device's culture.
 */
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Utils;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
	[VirtualFieldHandler]
	public class DocumentTypeWithSizeFieldHandler : ComputedFieldHandler<string>
	{
		private const string MICROSOFT_WORD = "Microsoft Word";
		private const string MICROSOFT_EXCEL = "Microsoft Excel";
		private const string MICROSOFT_POWERPOINT = "Microsoft Powerpoint";
		private const string ADOBE_PDF = "Adobe PDF";

		private readonly IDeviceInfoProvider _deviceInfoProvider;

		public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Document;

		public override FieldName FieldName => FieldNames.Document.DocumentTypeWithSize;

		public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(FieldNames.Document.DocumentSize, FieldNames.Document.FileType);

		public DocumentTypeWithSizeFieldHandler(IDeviceInfoProvider deviceInfoProvider)
		{
			_deviceInfoProvider = deviceInfoProvider;
		}

		public override void ExtendFieldDefinition(FieldDefinition fieldDefinition,
			ObjectTypeDefinition objectTypeDefinition)
		{
			base.ExtendFieldDefinition(fieldDefinition, objectTypeDefinition);
			fieldDefinition.DisplayName = Strings.DocumentFileTypeFieldLabel;
		}

		protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
		{
			var fileType = GetFileType(dependentFields);

			// The mapping always yields some label, so this returns empty only when the chosen
			// label text is itself empty.
			if (string.IsNullOrEmpty(fileType))
				return string.Empty;

			var fileSize = GetFileSize(dependentFields);

			return string.IsNullOrEmpty(fileSize) ? fileType : fileType + " (" + fileSize + ")";
		}

		private string GetFileType(IDependentFields dependentFields)
		{
			// Lowercased first so "DOCX" and "docx" both map to Microsoft Word. The
			// null-conditional keeps a missing value null, which selects the archive case.
			var fileType = dependentFields.GetValue<string>(FieldNames.Document.FileType)?.ToLowerInvariant();

			switch (fileType)
			{
				case "doc":
				case "docx":
				case "docm":
					return MICROSOFT_WORD;
				case "xls":
				case "xlsx":
				case "xlsm":
					return MICROSOFT_EXCEL;
				case "ppt":
				case "pptx":
				case "pptm":
					return MICROSOFT_POWERPOINT;
				case "pdf":
					return ADOBE_PDF;
				case null:
				case "":
					return Strings.DocumentFileTypeArchive;
			}

			// Unknown extensions are inserted, lowercased, into the default format.
			return string.Format(Strings.DocumentFileTypeDefault, fileType);
		}

		private string GetFileSize(IDependentFields dependentFields)
		{
			var fileSize = dependentFields.GetValue<long?>(FieldNames.Document.DocumentSize);

			// With no size, the result has no parentheses.
			if (!fileSize.HasValue)
				return string.Empty;

			// Output depends on the device's format culture, so the same size can render
			// differently on different devices.
			return FileUtils.FormatFileSize(fileSize.Value, _deviceInfoProvider.FormatCulture);
		}
	}
}
