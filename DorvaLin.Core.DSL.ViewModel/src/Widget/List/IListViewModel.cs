/*
 * Declares a mass data list view model with a scroll handler.
 */
using DorvaLin.Core.Framework.Widget.List.Scrolling;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List
{
    public interface IListViewModel : IMassDataListViewModel
    {
        IScrollHandler ScrollHandler { get; }
    }
}
