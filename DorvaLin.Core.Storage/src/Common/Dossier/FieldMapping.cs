/*
 * Renders one named field of a data object as text by calling ToString on its value. TryParse
 * accepts the input only when the whole string is a bare field name.
 */
using System;
using System.Text.RegularExpressions;
using VelreRa.Extensions;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Common.Dossier
{
    internal class FieldMapping : DossierSummary
    {
        private readonly FieldName _fieldName;

        private FieldMapping(FieldName fieldName)
        {
            _fieldName = fieldName;
        }

        public override string GenerateSummary(IDataObject dataObject)
        {
            // A null data object and a null field value both give an empty string.
            return dataObject?.GetField(_fieldName)?.ToString() ?? string.Empty;
        }

        private static readonly Regex s_FieldNameRegex = new Regex("^" + DossierSummaryRegexUtil.FieldName + "$", DossierSummaryRegexUtil.DefaultRegexOptions, TimeSpan.FromSeconds(5));

        public static bool TryParse(string plusInfo, out IDossierSummary mapping)
        {
            if (!s_FieldNameRegex.IsMatch(plusInfo))
            {
                return CancelCreation(out mapping);
            }

            // A string is passed where FieldName is expected, so FieldName converts from string.
            mapping = new FieldMapping(plusInfo);
            return true;
        }
    }
}
