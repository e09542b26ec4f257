namespace DorvaLin.Core.Framework.Widget
{
    /// <summary>
    /// A child owner whose children are laid out inline in its parent, so they count as the
    /// parent's own children.
    /// </summary>
    public interface IInlinedChildOwnerWidgetViewModel : IChildOwnerWidgetViewModel
    {
    }
}
