namespace DorvaLin.Core.Framework.Widget.View
{
    /// <summary>
    /// Marks a widget view that hosts the views of its child widgets, whatever its platform view
    /// type.
    /// </summary>
    public interface IChildOwnerWidgetViewBase
    {
    }
}
