/*
 * Non-generic list base holding the settable IListRenderer, so code can reach the renderer without
 * knowing the item type.
 */
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.Core.Framework.Common.Controls.List
{
    public interface ICrossRenderableListControl : ICrossControl
    {
        IListRenderer ListRenderer { get; set; }
    }
}
