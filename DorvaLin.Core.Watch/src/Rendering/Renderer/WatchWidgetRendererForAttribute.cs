using System;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.Framework.Common.Pluggable.Caching;

namespace DorvaLin.Core.Watch.Rendering.Renderer
{
    /// <inheritdoc />
    /// <summary>
    /// Specifies which <see cref="IBaseWidgetDefinition"/>s are handled by an <see cref="IWatchWidgetRenderer"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class WatchWidgetRendererForAttribute : TypeCacheAttribute
    {
        /// <inheritdoc />
        public override object Key => DefinitionType;

        /// <summary>
        /// The type of the <see cref="IBaseWidgetDefinition"/> this renderer is responsible for.
        /// </summary>
        public Type DefinitionType { get; }

        /// <inheritdoc />
        public WatchWidgetRendererForAttribute(Type definitionType)
        {
            // This type becomes the cache key, so each definition type should map to one renderer
            // class.
            DefinitionType = definitionType;
        }
    }
}
