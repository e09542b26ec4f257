using DorvaLin.Core.Framework.Common.View;

namespace DorvaLin.Core.Framework.Widget.View
{
    /// <summary>
    /// A widget view with direct access to its platform view. Covariant in TPlatformWidgetView.
    /// </summary>
    public interface ICrossWidgetView<out TPlatformWidgetView> : ICrossWidgetView, ICrossView<TPlatformWidgetView>
    {
    }
}
