/*
 * Base for all summary mappings. CancelCreation lets each TryParse clear its out value and report
 * failure in one return statement.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Common.Dossier
{
    public abstract class DossierSummary : IDossierSummary
    {
        public abstract string GenerateSummary(IDataObject dataObject);

        protected static bool CancelCreation(out IDossierSummary summary)
        {
            summary = null;
            return false;
        }
    }
}
