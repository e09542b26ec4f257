/*
 * A renderer that also receives tap locations as CrossPoint values.
 */
using DorvaLin.Core.Framework.Common.Geometry;

namespace DorvaLin.Core.Framework.Rendering.Renderer {
    public interface IInteractiveRenderer : IRenderer {
        void OnTapped(CrossPoint location);
    }
}
