/*
 * Declares turning one data object into a summary string, plus a three-valued date format enum.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Common.Dossier
{
    public interface IDossierSummary
    {
        string GenerateSummary(IDataObject dataObject);
    }

    enum DossierSummaryDateFormat
    {
        Date,
        Time,
        DateTime
    }
}
