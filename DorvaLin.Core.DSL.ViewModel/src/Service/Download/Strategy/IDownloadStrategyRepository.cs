/*
 * Looks up the download strategy for an object type name.
 */
#pragma warning disable CS1591

using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Service.Download.Strategy
{
    public interface IDownloadStrategyRepository
    {
        IDownloadStrategy GetStrategyFor(ObjectTypeName objectTypeName);
    }
}
