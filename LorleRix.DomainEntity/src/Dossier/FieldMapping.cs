/*
 * Renders a single field of a data object as text, parsed from a bare field name such as CITY; a
 * null data object or a null field value gives an empty string.
 */
using System.Text.RegularExpressions;

namespace LorleRix.DomainEntity.Dossier
{
    class FieldMapping : DossierSummary
    {
        private readonly FieldName _fieldName;

        private static readonly Regex s_FieldNameRegex = new Regex(
            $"^{DossierSummaryRegexUtil.FieldName}$", 
            DossierSummaryRegexUtil.DefaultRegexOptions);

        private FieldMapping(FieldName fieldName)
        {
            _fieldName = fieldName;
        }

        public override string GenerateSummary(IDataObject dataObject) => 
            dataObject?.GetField(_fieldName)?.ToString() ?? string.Empty;

        public static bool TryParse(string plusInfo, out IDossierSummary mapping)
        {
            // The pattern is anchored, so NAME;CITY or quoted text fails here.
            if (!s_FieldNameRegex.IsMatch(plusInfo))
                return CancelCreation(out mapping);

            mapping = new FieldMapping((FieldName)plusInfo);
            return true;
        }
    }
}
