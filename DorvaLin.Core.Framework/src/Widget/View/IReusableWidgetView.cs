namespace DorvaLin.Core.Framework.Widget.View
{
    /// <summary>
    /// A widget view that the view cache may keep for its view model and show again: it is told
    /// when it is kept for reuse, and unloaded when its view model goes away.
    /// </summary>
    public interface IReusableWidgetView
    {
        void EnableReusing();

        void Unload();
    }
}
