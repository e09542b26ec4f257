/*
 * Declares a mass data list view model with an observable item collection, async selection and
 * radial menu commands, and a selection highlight flag.
 */
using System.Collections.ObjectModel;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List
{
    public interface IMassDataListViewModel : IMassDataViewerViewModel
    {
        ObservableCollection<MassDataListItemViewModel> Items { get; }

        IAsyncCommand ItemSelected { get; }

        IAsyncCommand OpenRadialMenuCommand { get; }

        bool KeepSelectionHighlighted { get; }
    }
}
