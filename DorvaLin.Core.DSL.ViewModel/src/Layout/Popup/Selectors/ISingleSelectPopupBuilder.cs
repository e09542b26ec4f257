namespace DorvaLin.Core.DSL.ViewModel.Layout.Popup.Selectors
{
    /// <summary>
    /// Builder of a popup from which one value is chosen; the chosen item is the result.
    /// </summary>
    public interface ISelectorPopupBuilder<TItem> : ISelectorPopupBuilder<TItem, TItem>
    {
    }
}
