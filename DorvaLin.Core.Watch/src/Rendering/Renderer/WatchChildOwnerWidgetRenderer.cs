/*
 * Base for renderers that own children: the child list is supplied from outside through
 * SetChildRenderers, and subclasses read it through ChildRenderers, which is empty until then.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model.Widget.Definition;

namespace DorvaLin.Core.Watch.Rendering.Renderer
{
    public abstract class WatchChildOwnerWidgetRenderer<T> : WatchWidgetRenderer<T>, IWatchChildOwnerWidgetRenderer
        where T : class, IBaseWidgetDefinition
    {
        private IEnumerable<IWatchWidgetRenderer> _childRenderers;
        
        protected IEnumerable<IWatchWidgetRenderer> ChildRenderers => _childRenderers ?? Enumerable.Empty<IWatchWidgetRenderer>(); 
        
        public void SetChildRenderers(IEnumerable<IWatchWidgetRenderer> renderers)
        {
            // The reference is stored as given, so subclasses enumerate this same sequence on
            // every render.
            _childRenderers = renderers;
        }
    }
    
    public partial interface IWatchChildOwnerWidgetRenderer : IWatchWidgetRenderer
    {
    }
}
