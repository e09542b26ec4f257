using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Binding;

namespace DorvaLin.Core.Framework.Rendering.Renderer
{
    public interface IListRenderer
    {

        Color BackgroundColor { get; }

        /// <summary>
        /// Gets the estimated height of a single list item or null if this is not possible.
        /// </summary>
        double? EstimatedItemHeight { get; }


        /// <summary>
        /// Creates one renderer per list item view model; EstimatedItemHeight may be null when no
        /// estimate exists.
        /// </summary>
        IRenderer CreateItemRenderer(BaseViewModel listItemViewModel);

    }
}
