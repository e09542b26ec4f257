/*
 * Immutable form parameter carrying a search term plus a flag that is false whenever the caller
 * omits it.
 */
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Search
{
    public sealed class SearchFormParameter : IFormParameter
    {
	    public string SearchTerm { get; }
	    public bool ExecuteEmptySearch { get; }

	    public SearchFormParameter(string searchTerm, bool executeEmptySearch = false)
        {
	        SearchTerm = searchTerm;
	        ExecuteEmptySearch = executeEmptySearch;
        }
    }
}
