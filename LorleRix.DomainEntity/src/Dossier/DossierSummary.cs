/*
 * Base for the summary mappings; CancelCreation lets each TryParse clear its out value and return
 * false in one statement.
 */
using VelreRa.Logging;

namespace LorleRix.DomainEntity.Dossier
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
