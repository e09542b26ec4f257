/*
 * Declares a widget renderer that is handed its child renderers as a sequence.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.Watch.Rendering.Renderer
{
    public partial interface IWatchChildOwnerWidgetRenderer : IWatchWidgetRenderer
    {
        void SetChildRenderers(IEnumerable<IWatchWidgetRenderer> renderers);
    }
}
