/*
 * Untyped cross view reporting its name, visibility, size, resize permissions and filler status.
 * Measure returns a CrossSize for a CrossSizeSpec, and Layout takes a CrossRect. The platform view
 * is reached and tested through type parameters.
 */
using DorvaLin.Core.Framework.Common.Geometry;

namespace DorvaLin.Core.Framework.Common.View
{
    public interface ICrossView
    {
        string Name { get; }
        bool IsVisible { get; }

        CrossSize Size { get; }

        bool AllowsHorizontalResizing { get; }
        bool AllowsVerticalResizing { get; }

        bool IsFiller { get; }

        CrossSize Measure(CrossSizeSpec sizeSpec);
        void Layout(CrossRect rect);

        TPlatformView GetPlatformView<TPlatformView>();
        bool PlatformViewIs<TView>();
    }
}
