using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data.Tagging;

namespace DorvaLin.Core.Framework.Context.Item
{
	public interface IMassDataContextItemWithSearch : IMassDataContextItem, ICloneableContextItem
    {
        string SearchTerm { get; }
        bool TagSearchAvailable { get; }
        IReadOnlyCollection<ICoreSmartTag> SearchedTags { get; }

        event EventHandler SearchCriteriaChanged;

        /// <summary>
        /// Executes a search on the mass data by the passed search terms. Previously active filters are reset, the
        /// data is reloaded and the specified search is executed
        /// </summary>
        /// <param name="searchTerm">Search term to search for</param>
        Task ExecuteSearchAsync(string searchTerm);

        /// <summary>
        /// Executes a search on the mass data by the passed search terms. Previously active filters are reset, the
        /// data is reloaded and the specified search is executed
        /// </summary>
        /// <param name="searchTerm">Search term to search for</param>
        /// <param name="tags">Smart tags to use for searching process</param>
        Task ExecuteSearchAsync(string searchTerm, IEnumerable<ICoreSmartTag> tags);

        /// <summary>
        /// Clears the current search term.
        /// </summary>
        void ClearSearch();
    }
}
