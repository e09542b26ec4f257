/*
 * Builds renderer trees for watch forms and widgets. A form renderer is initialised with the state
 * definition for the requested state, and its content renderer is built recursively from that
 * state's content widget. Each widget definition is mapped to a renderer type through a type cache
 * keyed by the definition's runtime type, then constructed through IOC. Child renderers are handed
 * over as a deferred sequence that skips widgets with no registered renderer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DorvaLin.Core.Base;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.State;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.Framework.Common.Pluggable.Caching;
using DorvaLin.Core.Framework.Definition;

namespace DorvaLin.Core.Watch.Rendering.Renderer
{
    /// <summary>
    /// The default <see cref="IWatchRendererFactory"/> implementation.
    /// </summary>
    public class WatchRendererFactory : IWatchRendererFactory
    {
        private readonly TypeCache<Type, WatchWidgetRendererForAttribute> _rendererTypeCache;

        /// <summary>
        /// Initializes a new <see cref="WatchRendererFactory"/> instance.
        /// </summary>
        public WatchRendererFactory()
        {
            // The cache is built from the assembly that contains this factory type.
            _rendererTypeCache = new TypeCache<Type, WatchWidgetRendererForAttribute>(GetType().GetTypeInfo().Assembly);
        }

        /// <summary>
        /// Initializes a new <see cref="WatchRendererFactory"/> instance.
        /// </summary>
        internal WatchRendererFactory(TypeCache<Type, WatchWidgetRendererForAttribute> rendererTypeCache)
        {
            // Lets a prepared cache be supplied instead of building one from the assembly.
            _rendererTypeCache = rendererTypeCache;
        }

        /// <inheritdoc />
        public IWatchFormRenderer CreateFormRenderer(FormDefinition definition, FormState state)
        {
            var renderer = IOC.Construct<WatchFormRenderer>();
            // The state's definition is looked up by the indexer on the form's States collection.
            var stateDefinition = definition.States[state];

            renderer.Initialize(stateDefinition);

            var contentRenderer = CreateWidgetRenderer(stateDefinition.Content);
            // When no renderer is registered for the content widget, the form renderer is returned
            // without a content renderer.
            if (contentRenderer != null)
            {
                renderer.SetContentRenderer(contentRenderer);
            }

            return renderer;
        }

        /// <inheritdoc />
        public IWatchWidgetRenderer CreateWidgetRenderer(IBaseWidgetDefinition definition)
        {
            // This sequence is lazy because CreateChildRenderers is an iterator, so child
            // renderers are only constructed when the owner enumerates the sequence, and each
            // enumeration constructs new instances.
            var childRenderers = CreateChildRenderers(definition).Where(renderer => renderer != null);

            var renderer = CreateRendererForWidgetDefinition(definition);

            renderer?.Initialize(definition);

            // Only renderers that own children receive the child sequence; for other renderers it
            // is never enumerated.
            if (renderer is IWatchChildOwnerWidgetRenderer childOwnerRenderer)
            {
                childOwnerRenderer.SetChildRenderers(childRenderers);
            }

            return renderer;
        }

        private IEnumerable<IWatchWidgetRenderer> CreateChildRenderers(IBaseWidgetDefinition widgetDefinition)
        {
            foreach (var widgetChildDefinition in widgetDefinition.CollectChildren())
            {
                yield return CreateWidgetRenderer(widgetChildDefinition);
            }
        }

        private IWatchWidgetRenderer CreateRendererForWidgetDefinition(IBaseWidgetDefinition definition)
        {
            if (definition == null)
            {
                return null;
            }

            // The lookup uses the definition's runtime type, which matches the DefinitionType key
            // of WatchWidgetRendererForAttribute.
            var renderer = _rendererTypeCache.GetType(definition.GetType());
            if (renderer == null)
            {
                return null;
            }

            return IOC.Construct<IWatchWidgetRenderer>(renderer);
        }
    }
}
