/*
 * Mass data list view model that also exposes a single command action button.
 */
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.Action;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List
{
    public interface IMassDataListWithActionsViewModel : IMassDataListViewModel
    {
        CommandActionButtonViewModel ActionButton { get; }
    }
}
