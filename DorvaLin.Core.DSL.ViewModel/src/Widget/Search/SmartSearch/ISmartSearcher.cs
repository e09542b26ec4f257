/*
 * Smart search contract: it lists the object type names it can search, can split a type filter out
 * of entered text, and runs paged, cancellable searches with or without a type filter.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Search.SmartSearch
{
    public interface ISmartSearcher
    {
        IEnumerable<ObjectTypeName> SearchableObjectTypeNames { get; }

        bool TrySplitFilterFromSearchTerm(string enteredSearchTerm, out ObjectTypeName objectTypeName, out string searchTerm);
        /// <summary>
        /// pageIndex and pageSize choose one page of results, and the token allows a running search
        /// to be cancelled.
        /// </summary>
        Task<SmartSearchResult> ExecuteSearch(string searchTerm, int pageIndex, int pageSize, System.Threading.CancellationToken cancellationToken);
        Task<SmartSearchResult> ExecuteSearch(string searchTerm, int pageIndex, int pageSize, IEnumerable<ObjectTypeName> filter, System.Threading.CancellationToken cancellationToken);
    }
}
