/*
 * Maps a widget to its command items lazily. A widget that is itself an ICommandItem yields
 * itself. Otherwise a widget with a non-null custom command item yields that item. Any other
 * widget yields nothing, so there is at most one item.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Header
{
    public static class HeaderExtensions
    {
        public static IEnumerable<ICommandItem> ResolveCommandItems(this WidgetViewModel widgetViewModel)
        {
            if (widgetViewModel is ICommandItem commandItem)
            {
                yield return commandItem;
            }
            else if (widgetViewModel is IToolbarItemWithCustomCommandItem toolbarItemWithCustomCommandItem &&
                     toolbarItemWithCustomCommandItem.CommandItem != null)
            {
                yield return toolbarItemWithCustomCommandItem.CommandItem;
            }
        }
    }
}
