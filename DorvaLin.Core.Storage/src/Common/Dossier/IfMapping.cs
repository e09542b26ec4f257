/*
 * Chooses between two regular templates based on one field condition. TryParse matches IF
 * condition THEN template ELSE template and hands each captured piece to MappingCondition or
 * RegularMapping. It fails if any of the three does not parse. GenerateSummary tests the condition
 * against the data object and renders only the chosen branch.
 */
using System;
using System.Text.RegularExpressions;
using VelreRa.Extensions;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Common.Dossier
{
    internal class IfMapping : DossierSummary
    {
        /// <summary>
        /// The IfMapping pattern has its own ^ and $, so the whole string must be in the IF form.
        /// </summary>
        private static readonly Regex s_IfRegex = new Regex(DossierSummaryRegexUtil.IfMapping, DossierSummaryRegexUtil.DefaultRegexOptions, TimeSpan.FromSeconds(5));

        private readonly MappingCondition _condition;
        private readonly RegularMapping _thanMapping;
        private readonly RegularMapping _elseMapping;

        private IfMapping(MappingCondition condition, RegularMapping thanMapping, RegularMapping elseMapping)
        {
            _condition = condition;
            _thanMapping = thanMapping;
            _elseMapping = elseMapping;
        }

        public override string GenerateSummary(IDataObject dataObject)
        {
            // A condition that is not met, including one on a null field value, takes the ELSE
            // branch.
            if (_condition.Matches(dataObject))
            {
                return _thanMapping.GenerateSummary(dataObject);
            }

            return _elseMapping.GenerateSummary(dataObject);
        }

        public static bool TryParse(string plusInfo, out IDossierSummary mapping)
        {
            var ifMatch = s_IfRegex.Match(plusInfo);
            if (!ifMatch.Success)
            {
                return CancelCreation(out mapping);
            }

            if (!MappingCondition.TryParse(ifMatch.Groups["condition"].Value, out var condition))
            {
                return CancelCreation(out mapping);
            }

            if (!RegularMapping.TryParse(ifMatch.Groups["then"].Value, out var thenMappings))
            {
                return CancelCreation(out mapping);
            }

            if (!RegularMapping.TryParse(ifMatch.Groups["else"].Value, out var elseMappings))
            {
                return CancelCreation(out mapping);
            }

            // The casts hold because RegularMapping.TryParse only creates RegularMapping
            // instances.
            mapping = new IfMapping(condition, (RegularMapping)thenMappings, (RegularMapping)elseMappings);
            return true;
        }
    }
}
