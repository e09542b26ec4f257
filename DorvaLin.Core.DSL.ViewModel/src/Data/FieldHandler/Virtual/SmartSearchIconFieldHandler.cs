/*
 * Chooses the icon URL for the default icon field of a summary object from its object type and its
 * smart search subtype. Address objects get a per-object icon whose variant follows the subtype.
 * Documents with a subtype get a file-type icon. Every other object gets the generic icon of its
 * object type.
 */
using System;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Resources;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    public class SmartSearchIconFieldHandler : SummaryObjectFieldHandler
    {
        public override FieldName FieldName => FieldNames.DefaultIcon;

        protected override string GetValue(IDataObject dataObject)
        {
            var subType = GetStringFieldValue(dataObject, FieldNames.SmartSearch.SubType, null);

            // Sonderbehandlung für Address - Mapping des SubTypes auf den ObjectSubType
            if (dataObject.ObjectTypeName == ObjectTypeNames.Address)
            {
                // Subtypes are compared ignoring case. Single contacts and any unrecognized or
                // null subtype get the per-object icon with no variant, while contact persons and
                // companies pass their own variant name.
                if (string.Equals(subType, "ADDRESSSINGLECONTACT", StringComparison.OrdinalIgnoreCase))
                {
                    return CrossIconUrls.CreateDataObjectIconUrl(dataObject.ObjectTypeName, dataObject.GGUID);
                }
                else if (string.Equals(subType, "ADDRESSCONTACTPERSON", StringComparison.OrdinalIgnoreCase))
                {
                    return CrossIconUrls.CreateDataObjectIconUrl(dataObject.ObjectTypeName, dataObject.GGUID, "contactperson");
                }
                else if (string.Equals(subType, "ADDRESSCOMPANY", StringComparison.OrdinalIgnoreCase))
                {
                    return CrossIconUrls.CreateDataObjectIconUrl(dataObject.ObjectTypeName, dataObject.GGUID, "company");
                }
                else
                {
                    // Fallback auf Default
                    return CrossIconUrls.CreateDataObjectIconUrl(dataObject.ObjectTypeName, dataObject.GGUID);
                }
            }
            else if (dataObject.ObjectTypeName == ObjectTypeNames.Document && !string.IsNullOrEmpty(subType))
            {
                return CrossIconUrls.CreateFileTypeIconUrl(subType);
            }
            // Reached for non-address objects and for documents whose subtype is null or empty.
            return CrossIconUrls.CreateObjectTypeIconUrl(dataObject.ObjectTypeName, null);
        }
    }
}
