/*
 * A widget that states the size it wants as a size request.
 */
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Core.Framework.Widget {
    public interface IResizableWidgetViewModel : IWidgetViewModel {
        CrossSizeRequest RequestedSize { get; }

    }
}
