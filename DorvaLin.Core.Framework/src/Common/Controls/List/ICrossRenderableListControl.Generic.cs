/*
 * Typed list control whose items are BaseViewModel subclasses. On top of the renderer it inherits
 * from the non-generic base, it adds a typed item collection, a typed selection command,
 * highlighting and separator switches, and a scroll handler.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Widget.List.Scrolling;

namespace DorvaLin.Core.Framework.Common.Controls.List
{
    public interface ICrossRenderableListControl<TItem> : ICrossRenderableListControl, ICrossControl where TItem : BaseViewModel
    {
        IEnumerable<TItem> Items { get; set; }

        /// <summary>
        /// ICommand&lt;TItem&gt; lets the selected item be passed as TItem, while the inherited
        /// ICommand.Execute(object) stays available.
        /// </summary>
        ICommand<TItem> ItemSelectedCommand { get; set; }
        bool ItemHighlightingEnabled { get; set; }

        IScrollHandler ScrollHandler { get; set; }

        bool ItemSeparatorsVisible { get; set; }
        bool KeepSelectedItemHighlighting { get; set; }
    }
}
