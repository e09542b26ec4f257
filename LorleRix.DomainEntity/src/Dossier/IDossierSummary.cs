/*
 * Common contract for every parsed mapping: render one data object as summary text.
 */
namespace LorleRix.DomainEntity.Dossier
{
    public interface IDossierSummary
    {
        string GenerateSummary(IDataObject dataObject);
    }
}
