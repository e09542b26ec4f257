/*
 * Declares the bindable surface of a smart search view: a settable search term and result items, a
 * message with its visibility flag, and a read-only selected item. Paging, item selection and the
 * radial menu use asynchronous commands, while search and clear use plain ICommand.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Core.DSL.ViewModel.Widget.SmartSearch
{
    public interface ISmartSearchViewModelBase
    {
        string SearchTerm { get; set; }
        ObservableCollection<MassDataListItemViewModel> Items { get; set; }
        bool MessageVisible { get; set; }
        string Message { get; set; }
        MassDataListItemViewModel SelectedItem { get; }
        string SearchPlaceHolderText { get; }
        ICommand ExecuteSearchCommand { get; }
        IAsyncCommand LoadNextPageCommand { get; }
        ICommand ClearSearchCommand { get; }
        IAsyncCommand ItemSelectedCommand { get; }
        IAsyncCommand OpenRadialMenuCommand { get; }
    }
}
