/*
 * Chooses between two regular mappings, written IF field = value THEN mapping ELSE mapping, e.g.
 * IF ACTIVE = 1 THEN NAME ELSE "inactive", by testing a MappingCondition against each data object.
 * TryParse accepts the expression only if the condition and both branches parse; any failure
 * rejects the whole.
 */
using System.Text.RegularExpressions;

namespace LorleRix.DomainEntity.Dossier
{
    class IfMapping : DossierSummary
    {
        private readonly MappingCondition _condition;
        private readonly RegularMapping _thanMapping;
        private readonly RegularMapping _elseMapping;
        private static readonly Regex s_IfRegex = new Regex(DossierSummaryRegexUtil.IfMapping, DossierSummaryRegexUtil.DefaultRegexOptions);

        private IfMapping(MappingCondition condition, RegularMapping thanMapping, RegularMapping elseMapping)
        {
            _condition = condition;
            _thanMapping = thanMapping;
            _elseMapping = elseMapping;
        }

        public override string GenerateSummary(IDataObject dataObject)
        {
            // The condition is evaluated on every call, so the chosen branch can differ per data
            // object.
            return _condition.Matches(dataObject)
                ? _thanMapping.GenerateSummary(dataObject)
                : _elseMapping.GenerateSummary(dataObject);
        }

        public static bool TryParse(string plusInfo, out IDossierSummary mapping)
        {
            var match = s_IfRegex.Match(plusInfo);
            if (!match.Success)
                return CancelCreation(out mapping);

            if (!MappingCondition.TryParse(match.Groups["condition"].Value, out var condition))
                return CancelCreation(out mapping);

            // Each branch may be a text mapping or a delimiter mapping, but not a nested IF.
            if (!RegularMapping.TryParse(match.Groups["then"].Value, out var thanMappingRegular))
                return CancelCreation(out mapping);

            if (!RegularMapping.TryParse(match.Groups["else"].Value, out var elseMappingRegular))
                return CancelCreation(out mapping);

            mapping = new IfMapping(condition, (RegularMapping)thanMappingRegular, (RegularMapping)elseMappingRegular);
            return true;
        }
    }
}
