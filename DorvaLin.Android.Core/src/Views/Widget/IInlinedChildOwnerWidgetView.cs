namespace DorvaLin.Android.Core.Views.Widget
{
    /// <summary>
    /// The view of an inlined child owner widget (IInlinedChildOwnerWidgetViewModel), whose children are shown in its
    /// parent's layout rather than in this view.
    /// </summary>
    public interface IInlinedChildOwnerWidgetView
    {
    }
}
