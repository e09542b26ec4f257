/*
 * Wraps either a delimiter mapping or a text mapping, whichever parses, and forwards rendering to
 * it; IfMapping uses it for both branches.
 */
namespace LorleRix.DomainEntity.Dossier
{
    class RegularMapping : DossierSummary
    {
        private readonly IDossierSummary _internalMapping;

        private RegularMapping(IDossierSummary internalMapping)
        {
            _internalMapping = internalMapping;
        }

        public static bool TryParse(string plusInfo, out IDossierSummary mapping)
        {
            // The delimiter form is tried first; on success the out value is rewrapped, so callers
            // get a RegularMapping rather than the inner mapping.
            if (DelimiterMapping.TryParse(plusInfo, out mapping) ||
                TextMapping.TryParse(plusInfo, out mapping))
            {
                var innerMapping = mapping;
                mapping = new RegularMapping(innerMapping);
                return true;
            }

            return CancelCreation(out mapping);
        }

        public override string GenerateSummary(IDataObject dataObject)
        {
            return _internalMapping.GenerateSummary(dataObject);
        }
    }
}
