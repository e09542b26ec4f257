/*
 * A parameterless delegate that supplies a renderer each time it is called.
 */
namespace DorvaLin.Core.Framework.Rendering.Renderer
{
    public delegate IRenderer RendererFactory();
}
