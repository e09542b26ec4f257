/*
 * Declares a mass data viewer view model bound to one context item.
 */
using DorvaLin.Core.Framework.Context.Item;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List
{
    public interface IMassDataContextItemViewerViewModel : IMassDataViewerViewModel
    {
        IMassDataContextItem ContextItem { get; }
    }
}
