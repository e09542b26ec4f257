/*
 * An auto-width-capable view whose size and drawing can be invalidated separately.
 */
using DorvaLin.Core.Framework.Common.View;

namespace DorvaLin.Core.Framework.Rendering.View
{
    public interface IRenderableView : IAutoWidthCapableView
    {

        void InvalidateSize();
        void InvalidateDrawing();

    }
}
