using DorvaLin.Core.Framework.Common.Geometry;

namespace DorvaLin.Core.Framework.Rendering.Renderer
{
    /// <summary>
    /// Renderer that can process mouse pointer events (e. g. hovering over the renderer).
    ///
    /// You will get “pointer” events on all platforms independent of actual pointing device:
    /// On desktops, it is a mouse pointer; on mobile devices, it is the touch that replaces the pointer.
    /// </summary>
    public interface IPointerInteractiveRenderer : IRenderer
    {

        /// <summary>
        /// Called when the pointer enters the outer bounds of this renderer.
        /// </summary>
        void OnPointerEntered();


        /// <summary>
        /// Called when the pointer exits the outer bounds of this renderer.
        /// </summary>
        void OnPointerExited();


        /// <summary>
        /// Called when the pointer moves over this renderer.
        /// </summary>
        /// <param name="location">The point the pointer was moved to.</param>
        void OnPointerMoved(CrossPoint location);


        /// <summary>
        /// Called when the pointer is pressed on this renderer.
        /// </summary>
        /// <param name="location">The point the pointer was pressed.</param>
        void OnPointerPressed(CrossPoint location);


        /// <summary>
        /// Called when the pointer is released on this renderer.
        ///
        /// The pointer does not have to be released in the renderer, since the renderer may
        /// capture the pointer when it has been pressed on the renderer.
        /// </summary>
        /// <param name="location">The point the pointer was released.</param>
        void OnPointerReleased(CrossPoint location);

    }
}
