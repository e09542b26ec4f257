namespace DorvaLin.Core.DSL.ViewModel.Widget.List
{
    /// <summary>
    /// Has a selected item for an list-display
    /// </summary>
    public interface ISelectedItemHolderViewModel
    {
        /// <summary>
        /// Currently selected item within a list
        /// </summary>
        MassDataListItemViewModel SelectedItem { get; set; }
    }
}
