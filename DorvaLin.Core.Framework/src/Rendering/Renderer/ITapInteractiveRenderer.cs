/*
 * A renderer that receives taps together with the tapped location.
 */
using DorvaLin.Core.Framework.Common.Geometry;

namespace DorvaLin.Core.Framework.Rendering.Renderer
{
    public interface ITapInteractiveRenderer : IRenderer
    {

        void OnTapped(CrossPoint location);

    }
}
