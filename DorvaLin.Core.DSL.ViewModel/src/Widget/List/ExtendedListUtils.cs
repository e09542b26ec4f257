/*
 * Static helpers that let the embedded list show a fixed number of items plus an optional entry
 * leading to the full list. SetDataObjectLimit asks the context item for one item beyond
 * maxItemsShown unless the entry mode is Hide, so that ProcessItemsForExtendedList can tell from
 * the returned count whether more items exist. ProcessItemsForExtendedList then cuts the list to
 * maxItemsShown and, where mode and popup style allow, appends an ExtendedListEntryItemViewModel
 * that runs the given action.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Layout.Popup;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List
{
    public static class ExtendedListUtils
    {
        public static void SetDataObjectLimit( IContextItem contextItem, int maxItemsShown,
            ExtendedListEntryMode extendedListEntryMode )
        {
            int objectLimit = maxItemsShown;

            if( extendedListEntryMode != ExtendedListEntryMode.Hide )
            {
                // Request one more item than shown to be able to check if a extended list entry is needed
                objectLimit++;
            }

            // Paging is checked first; a context item supporting neither interface gets no limit
            // at all.
            if( contextItem is IMassDataContextItemWithPaging contextItemWithPaging )
            {
                contextItemWithPaging.PageSize = objectLimit;
            }
            else if( contextItem is IMassDataContextItemWithDataLimit contextItemWithLimit )
            {
                contextItemWithLimit.DataLimit = objectLimit;
            }
        }

        public static void ProcessItemsForExtendedList( IList<MassDataListItemViewModel> itemViewModels,
            int maxItemsShown, ExtendedListEntryMode extendedListEntryMode, string defaultExtendedListCaption,
            PopupStyle? popupStyle, System.Action extendedListAction )
        {
            // Example: maxItemsShown 5 with 9 items trims to 6 here, then the check below removes
            // the sixth, leaving 5 with moreItemsThanAllowed true.
            if( itemViewModels.Count > maxItemsShown + 1 )
            {
                // Remove more items than maxItemsShown + 1
                for( int i = itemViewModels.Count - 1; i >= maxItemsShown + 1; i-- )
                    itemViewModels.RemoveAt( i );
            }

            // An empty list never gets an entry, whatever the mode.
            if( !itemViewModels.Any() )
                return;

            bool moreItemsThanAllowed = itemViewModels.Count > maxItemsShown;

            if( moreItemsThanAllowed )
            {
                // Remove last item if there are more items than it is allowed to show
                itemViewModels.RemoveAt( maxItemsShown );
            }

            AppendExtendedListButtonIfNeeded( itemViewModels, moreItemsThanAllowed, extendedListEntryMode,
                defaultExtendedListCaption, popupStyle, extendedListAction );
        }

        private static void AppendExtendedListButtonIfNeeded( IList<MassDataListItemViewModel> itemViewModels,
            bool hasMoreItemsThanAllowed, ExtendedListEntryMode extendedListEntryMode,
            string defaultExtendedListCaption, PopupStyle? popupStyle, System.Action extendedListAction )
        {
            // No entry inside popups and none in Hide mode; Auto adds it only when items were cut,
            // while other modes add it even when everything fits.
            if( popupStyle != null || extendedListEntryMode == ExtendedListEntryMode.Hide
                || extendedListEntryMode == ExtendedListEntryMode.Auto && !hasMoreItemsThanAllowed )
            {
                return;
            }

            SimpleCommand showExtendedListCommand = new SimpleCommand( extendedListAction );

            string extendedListCaption = defaultExtendedListCaption;

            if( string.IsNullOrEmpty( extendedListCaption ) )
            {
                // The fallback caption depends on whether items were cut.
                extendedListCaption = hasMoreItemsThanAllowed
                    ? Strings.ListExtendedItemCaptionMoreElements
                    : Strings.ListExtendedItemCaptionDetails;
            }

            ExtendedListEntryItemViewModel extendedListEntry =
                new ExtendedListEntryItemViewModel( extendedListCaption, showExtendedListCommand );

            itemViewModels.Add( extendedListEntry );
        }
    }
}
