/*
 * Chooses the icon URL for a summary row by object type. Addresses get a per-object icon keyed by
 * their GGUID. Documents get an icon picked by document type or file extension. Every other type
 * gets its plain type icon.
 */
using System;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common;
using DorvaLin.Core.Framework.Common.Resources;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
	public class DossierIconFieldHandler : SummaryObjectFieldHandler
	{
		public override FieldName FieldName => FieldNames.DefaultIcon;

		protected override string GetValue( IDataObject dataObject )
		{
			if ( dataObject.ObjectTypeName == ObjectTypeNames.Address )
			{
				return CrossIconUrls.CreateDataObjectIconUrl( dataObject.ObjectTypeName, dataObject.GGUID );
			}

			if ( dataObject.ObjectTypeName == ObjectTypeNames.Document )
			{
				string docType = GetStringFieldValue( dataObject, FieldNames.Dossier.DocType );
				// An empty doc type or "ARCHIVE" in any letter case means a file icon taken from
				// the extension. Any other doc type picks the type icon variant named by the
				// upper-cased doc type.
				if ( string.IsNullOrEmpty( docType ) || string.Equals( docType, "ARCHIVE", StringComparison.OrdinalIgnoreCase ) )
				{
					string docExt = GetStringFieldValue( dataObject, FieldNames.Dossier.DocExt );
					if ( string.IsNullOrEmpty( docExt ) )
					{
						return CrossIconUrls.CreateObjectTypeIconUrl( dataObject.ObjectTypeName );
					}

					// Keeps only the text after the last dot. So "report.PDF" gives "PDF", ".docx"
					// gives "docx", and "pdf" stays as it is.
					int indexOfDot = docExt.LastIndexOf( '.' );
					if ( indexOfDot >= 0 )
					{
						docExt = docExt.Substring( indexOfDot + 1 );
					}

					return CrossIconUrls.CreateFileTypeIconUrl( docExt );
				}

				return CrossIconUrls.CreateObjectTypeIconUrl( dataObject.ObjectTypeName, docType.ToUpperInvariant() );
			}

			return CrossIconUrls.CreateObjectTypeIconUrl( dataObject.ObjectTypeName );
		}
	}
}
