/*
 * Base for renderers that own child views: subclasses measure with the child collection and place
 * the children in a rectangle, while the inherited childless Measure is sealed to return an empty
 * size.
 */
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Rendering.Canvas;

namespace DorvaLin.Core.Framework.Rendering.Renderer
{
    public abstract class ChildOwnerViewRendererBase : ViewRendererBase, IChildOwnerRenderer
    {
        public abstract CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossViewCollection children, CrossSizeSpec sizeSpec);

        public sealed override CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
        {
            return CrossSize.Empty;
        }

        public abstract void Layout(CrossViewCollection children, CrossRect rect);
    }
}
