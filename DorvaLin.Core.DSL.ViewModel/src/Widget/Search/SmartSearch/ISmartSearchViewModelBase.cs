/*
 * State and commands behind a smart-search screen: a settable term and result items, a scroll
 * handler, a message with its visibility flag, placeholder text, plain search and clear commands,
 * and async commands for selecting an item and opening a radial menu.
 */
using System.Collections.ObjectModel;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.List;
using System.Windows.Input;
using DorvaLin.Core.Framework.Widget.List.Scrolling;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Search.SmartSearch
{
    public interface ISmartSearchViewModelBase
    {
        string SearchTerm { get; set; }
        ObservableCollection<MassDataListItemViewModel> Items { get; set; }
        IScrollHandler ScrollHandler { get; }
        bool MessageVisible { get; set; }
        string Message { get; set; }
        string SearchPlaceHolderText { get; }
        ICommand ExecuteSearchCommand { get; }
        ICommand ClearSearchCommand { get; }
        IAsyncCommand ItemSelectedCommand { get; }
        IAsyncCommand OpenRadialMenuCommand { get; }
    }
}
