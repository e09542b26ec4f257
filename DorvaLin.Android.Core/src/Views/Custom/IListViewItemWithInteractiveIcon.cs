/*
 * A list item with an event for clicks on its icon.
 */
using System;

namespace DorvaLin.Android.Core.Views.Custom
{
    public interface IListViewItemWithInteractiveIcon
    {
        event EventHandler IconClick;
    }
}
