using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.Watch.Rendering.Context;
using DorvaLin.Core.Watch.Rendering.Renderer.Result;

namespace DorvaLin.Core.Watch.Rendering.Renderer
{
    /// <summary>
    /// The base class for all watch widget renderers.
    /// </summary>
    /// <typeparam name="T">The <see cref="IBaseWidgetDefinition"/> the renderer is responsible for.</typeparam>
    public abstract class WatchWidgetRenderer<T> : IWatchWidgetRenderer where T : class, IBaseWidgetDefinition
    {
        /// <summary>
        /// The <typeparamref name="T"/> this renderer is responsible for.
        /// </summary>
        protected T Definition { get; private set; }

        /// <inheritdoc />
        public void Initialize(IBaseWidgetDefinition definition)
        {
            // If the definition is not a T, Definition becomes null instead of throwing.
            Definition = definition as T;
        }

        /// <inheritdoc />
        public abstract Task<IWatchWidgetRenderingResult> RenderAsync(IWatchRenderingContext context);
    }
}
