/*
 * Wraps either a delimiter chain or a plain text list behind one type, so IF branches and the
 * top-level parser can hold either. TryParse tries the delimiter form first and the text list
 * second. GenerateSummary passes straight through to the wrapped mapping.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Common.Dossier
{
    internal class RegularMapping : DossierSummary
    {
        private readonly IDossierSummary _internalMapping;

        private RegularMapping(IDossierSummary internalMapping)
        {
            _internalMapping = internalMapping;
        }

        public static bool TryParse(string plusInfo, out IDossierSummary mapping)
        {
            IDossierSummary regularMapping;
            var isValidMapping = DelimiterMapping.TryParse(plusInfo, out regularMapping) || TextMapping.TryParse(plusInfo, out regularMapping);

            if (!isValidMapping)
            {
                return CancelCreation(out mapping);
            }

            mapping = new RegularMapping(regularMapping);
            return true;
        }

        public override string GenerateSummary(IDataObject dataObject)
        {
            return _internalMapping.GenerateSummary(dataObject);
        }
    }
}
