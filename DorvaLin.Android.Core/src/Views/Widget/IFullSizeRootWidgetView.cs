namespace DorvaLin.Android.Core.Views.Widget
{
    /// <summary>
    /// A root widget view that takes the whole root container, without the form margin.
    /// </summary>
    public interface IFullSizeRootWidgetView
    {
    }
}
