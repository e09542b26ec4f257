/*
 * Declares a mass data list view model that also exposes an action button.
 */
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.Action;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List
{
    public interface IEmbeddedListViewModel : IMassDataListViewModel
    {
        CommandActionButtonViewModel ActionButton { get; }
    }
}
