/*
 * Abstract renderer base whose subclasses measure and draw through abstract members, while the
 * base keeps a weak link to the view being rendered. After SetTargetView, InvalidateSize and
 * InvalidateDrawing forward to that view. Before it, after ClearTargetView, or once the view has
 * been collected, both calls do nothing.
 */
using System;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Rendering.Canvas;
using DorvaLin.Core.Framework.Rendering.View;

namespace DorvaLin.Core.Framework.Rendering.Renderer
{
    /// <summary>
    /// An abstract implementation of the view renderer
    /// </summary>
    /// <remarks />
    public abstract class ViewRendererBase : IViewRenderer
    {
        /// <summary>
        /// Weak so the renderer does not keep its view alive; null until SetTargetView and again
        /// after ClearTargetView.
        /// </summary>
        private WeakReference<IRenderableView> _targetViewReference;

        /// <summary>
        /// The background color of the renderable view
        /// </summary>
        public abstract Color BackgroundColor { get; }

        public abstract CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec);

        public abstract void Draw(ICrossCanvas canvas);

        public void SetTargetView(IRenderableView targetView)
        {
            _targetViewReference = new WeakReference<IRenderableView>(targetView);
        }

        public void ClearTargetView()
        {
            _targetViewReference = null;
        }

        protected void InvalidateSize()
        {
            // The null check covers the unset or cleared state; TryGetTarget fails once the view
            // has been garbage collected.
            if (_targetViewReference != null
                && _targetViewReference.TryGetTarget(out IRenderableView renderableView))
            {
                renderableView.InvalidateSize();
            }
        }

        protected void InvalidateDrawing()
        {
            if (_targetViewReference != null
                && _targetViewReference.TryGetTarget(out IRenderableView renderableView))
            {
                renderableView.InvalidateDrawing();
            }
        }
    }
}
