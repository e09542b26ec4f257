using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.SmartSearch
{
    /// <summary>
    /// A smart search for all objects of the central database
    /// </summary>
    public interface ISmartSearcher
    {
        /// <summary>
        /// Gets all object types, that are searchable via this smart search
        /// </summary>
        IEnumerable<ObjectTypeName> SearchableObjectTypeNames { get; }
        /// <summary>
        /// Checks, if is is possible to split the objecttypefilter:objecttype type parameter into an <see cref="ObjectTypeName"/> and a search term
        /// </summary>
        /// <param name="enteredSearchTerm">The text, that was entered by a user</param>
        /// <param name="objectTypeName">The resulting ObjectTypeName</param>
        /// <param name="searchTerm">The splitted search term</param>
        bool TrySplitFilterFromSearchTerm(string enteredSearchTerm, out ObjectTypeName objectTypeName, out string searchTerm);
        /// <summary>
        /// Executes an smart search call
        /// </summary>
        Task<SmartSearchResult> ExecuteSearch(string searchTerm, int pageIndex, int pageSize, CancellationToken cancellationToken);
        /// <summary>
        /// Executes an smart search call with an type filter
        /// </summary>
        Task<SmartSearchResult> ExecuteSearch(string searchTerm, int pageIndex, int pageSize, ObjectTypeName filter, CancellationToken cancellationToken);
    }
}
