/*
 * Builds the message shown when a search returns nothing, optionally naming the term that was
 * searched for.
 */
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;

namespace DorvaLin.Core.DSL.ViewModel.Data.Util
{
    public static class SearchUtils
    {


        public static string CreateNoSearchResultMessage(string searchTerm = null)
        {
            // A null or empty term gives the generic text. Otherwise the term follows the term
            // text after a single space; for example, "abc" yields that text plus " abc".
            if (!string.IsNullOrEmpty(searchTerm))
            {
                return Strings.SearchNoResultsForTerm + " " + searchTerm;
            }

            return Strings.SearchNoResults;
        }

    }
}
