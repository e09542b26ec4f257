using DorvaLin.Core.Framework.Common.View;

namespace DorvaLin.Core.Framework.Widget.View
{
    /// <summary>
    /// A widget view that fills the height its container leaves; the widget name for the framework's filler view.
    /// </summary>
    public interface IFillerWidgetView : IFillerView
    {
    }
}
