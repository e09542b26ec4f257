namespace DorvaLin.Core.Framework.Rendering.Renderer
{
    /// <summary>
    /// Mark a region within a <see cref="IRenderer"/> as either rendered content (i.e. the rendered drawing produced by this <see cref="IRenderer"/>)
    /// or a child view of the view this renderer belongs to. Furthermore you can specify whether there are any controls within this area.
    /// </summary>
    public enum RendererAreaType
    {

        /// <summary>
        /// This area is part of the content of this renderer. This won't work for all renderers but it is useful for e. g. measuring cells.
        /// </summary>
        RenderedContent,


        /// <summary>
        /// This area is a child view of the view that belongs to this renderer. This child view is not interactive (i.e. it won't get any
        /// taps). This will be used for e. g. accessibility focus purposes.
        /// </summary>
        NonInteractiveChildView,


        /// <summary>
        /// This area is a child view of the view that belongs to this renderer. This child view is interactive (i.e. it will get
        /// tapped if the user taps on it). This will be used for e. g. accessibility focus purposes.
        /// </summary>
        InteractiveChildView,


        /// <summary>
        /// This area is a child view of the view that belongs to this renderer. The nature of this area is not yet known. To keep the
        /// rendering core independent of any platform specifics, the platform-specific code to be run within the native views<br />
        /// has to determine the exact type of this area.
        /// </summary>
        CustomArea

    }
}
