namespace DorvaLin.Android.Core.Views.Widget
{
    /// <summary>
    /// A root widget view that scrolls its own content: the root container adds it as it is, without a scroll view
    /// around it.
    /// </summary>
    public interface IScrollableWidgetView
    {
    }
}
