/*
 * Supplies the default description field of a summary object from the smart search detail info
 * field, flattened to a single line for display. The field is labelled with the localized
 * description title.
 */
using System.Text.RegularExpressions;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    public class SmartSearchDescriptionFieldHandler : SummaryObjectFieldHandler
    {
        public override FieldName FieldName => FieldNames.DefaultDescription;

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            fieldDefinition.DisplayName = Strings.FieldTitleDescription;
        }

        protected override string GetValue(IDataObject dataObject)
        {
            var description = GetStringFieldValue(dataObject, FieldNames.SmartSearch.DetailInfo, null);
            // Each run of CRLF pairs becomes one space, so "A\r\n\r\nB" gives "A B"; a lone \n or
            // \r is kept, and a null or empty value yields an empty string.
            return string.IsNullOrEmpty(description)
                ? string.Empty
                : Regex.Replace(description, @"(\r\n)+", " ").Trim();
        }
    }
}
