/*
 * Holds what a list renderer needs: the renderer, a snapshot of the items, the selection command
 * and two display flags.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DorvaLin.Core.Framework.Rendering.Renderer;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.Framework.Rendering.ViewModel
{
    /// <summary>
    /// A view model to wrap a renderable view in a list
    /// </summary>
    /// <remarks />
    public class SimpleRenderableListViewModel : WidgetViewModel
    {
        public IListRenderer ListRenderer { get; }

        public List<object> Items { get; }

        public ICommand ItemSelectedCommand { get; }

        public bool ItemSeparatorsVisible { get; }

        public bool ItemHighlightingEnabled { get; }

        public SimpleRenderableListViewModel(
            IListRenderer listRenderer,
            IEnumerable<object> items,
            ICommand itemSelectedCommand,
            bool itemSeparatorsVisible = true)
        {
            ListRenderer = listRenderer;
            // ToList copies the sequence once, so later changes to the source are not seen; a null
            // items argument throws here.
            Items = items.ToList();
            ItemSelectedCommand = itemSelectedCommand;
            ItemSeparatorsVisible = itemSeparatorsVisible;
            // Highlighting is derived from having a selection command; with a null command, items
            // are not highlighted.
            ItemHighlightingEnabled = itemSelectedCommand != null;
        }
    }
}
