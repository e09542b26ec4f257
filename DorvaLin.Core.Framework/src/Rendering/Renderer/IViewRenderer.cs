/*
 * A renderer tied to a target view, with a background color and calls that set or clear that view.
 */
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Rendering.View;

namespace DorvaLin.Core.Framework.Rendering.Renderer
{
    public interface IViewRenderer : IRenderer
    {

        Color BackgroundColor { get; }

        void SetTargetView(IRenderableView targetView);
        void ClearTargetView();

    }
}
