using Android.Views;

namespace DorvaLin.Android.Core.Views.Widget
{
    /// <summary>
    /// The shared widget view cache over Android views: the widget view factory takes it, the platform registry
    /// registers WidgetViewCache under it.
    /// </summary>
    public interface IWidgetViewCache : DorvaLin.Core.Framework.Widget.View.IWidgetViewCache<View>
    {
    }
}
