/*
 * Extension helpers that decide what a searchable mass-data context item should show: the message
 * when a search finds nothing, whether a search is active, whether the loaded data holds any
 * accessible object, and the search box placeholder text. GetSearchMessage combines the other
 * checks and builds a "no result" message only when a search is active and no accessible object
 * remains.
 */
using System;
using System.Linq;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Tagging;
using DorvaLin.Core.DSL.ViewModel.Data.Util;

namespace DorvaLin.Core.DSL.ViewModel.Context
{
    public static class ContextExtensions
    {
        public static MassDataMessage GetSearchMessage(this IMassDataContextItemWithSearch contextItem)
        {
            // An item's own message with text wins over any derived search message.
            if (!string.IsNullOrEmpty(contextItem.Message.Text))
            {
                return contextItem.Message;
            }
            if (!contextItem.HasActiveSearch() || contextItem.ContainsAccessibleData())
            {
                return MassDataMessage.None;
            }
            string activeSearchMessage = contextItem.SearchedTags.Any()
                ? SearchUtils.CreateNoSearchResultMessage(null)
                : SearchUtils.CreateNoSearchResultMessage(contextItem.SearchTerm);
            return new MassDataMessage(MassDataMessageType.Info, activeSearchMessage);
        }

        public static bool HasActiveSearch(this IMassDataContextItemWithSearch contextItem)
        {
            return !string.IsNullOrEmpty(contextItem.SearchTerm) || contextItem.SearchedTags.Any();
        }

        public static bool ContainsAccessibleData(this IMassDataContextItem contextItem)
        {
            // A null MassData gives false, and rows whose KEYWORD display value is the no-access
            // marker, compared case-insensitively, do not count, so a result made only of such
            // rows counts as empty.
            return contextItem.MassData?.Objects.Any(o => !IsNoAccessObject(o)) == true;
        }

        private static bool IsNoAccessObject(ICoreDataObject coreDataObject)
        {
            string element = coreDataObject?[(LorleRix.DomainEntity.FieldName) "KEYWORD"]?.DisplayValue;
            return element != null &&
                   element.Equals("* " + Strings.NoAccess + " *", StringComparison.OrdinalIgnoreCase);
        }

        public static string GetSearchPlaceholder(this IMassDataContextItemWithSearch contextItem,
            bool tagSearchEnabled = false)
        {
            // A non-empty search location takes priority over the tag-search placeholder.
            string searchLocation = (contextItem as IMassDataContextItemWithSearchLocation)?.SearchLocation;
            if (!string.IsNullOrEmpty(searchLocation))
            {
                return string.Format(Strings.SearchInLocationPlaceholder, searchLocation);
            }
            return tagSearchEnabled && contextItem?.TagSearchAvailable == true
                ? Strings.SearchPlaceholderSmartTags
                : Strings.SearchPlaceholder;
        }
    }
}
