/*
 * List control fed an untyped sequence of ICrossListItem rows, with optional separators and a
 * plain ICommand for item selection, unlike the typed renderable list.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Common.Controls.List
{
    public interface ICrossAutoSizeListControl : ICrossControl
    {
        IEnumerable<ICrossListItem> Items { get; set; }
        bool ItemSeparatorsVisible { get; set; }

        System.Windows.Input.ICommand ItemSelectedCommand { get; set; }
    }
}
