/*
 * Declares a toolbar item carrying its own command item and signaling when that item's visibility
 * changes.
 */
using System;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Header
{
    public interface IToolbarItemWithCustomCommandItem
    {
        ICommandItem CommandItem { get; }

        event EventHandler CommandItemVisibilityChanged;
    }
}
