/*
 * A list view model variant with no behaviour of its own; the constructor passes every argument to
 * the list view model base, with separators visible by default.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace DorvaLin.Core.Framework.Rendering.ViewModel
{
    public class SimpleRenderableInlineListViewModel : SimpleRenderableListViewModel
    {
        public SimpleRenderableInlineListViewModel(
            Renderer.IListRenderer listRenderer,
            IEnumerable<object> items,
            ICommand itemSelectedCommand,
            bool itemSeparatorsVisible = true)
            : base(listRenderer, items, itemSelectedCommand, itemSeparatorsVisible)
        {
        }
    }
}
