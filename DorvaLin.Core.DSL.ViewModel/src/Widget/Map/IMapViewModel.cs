/*
 * Declares the view model behind a map shown as HTML. It holds the map text and a list context
 * item, and it exposes async commands for map loading, for taps on the map, markers and contact
 * links, for popup closing and for bounds-driven updates. It raises events for taps, popup state,
 * list filtering and proximity search. Proximity search has its own commands to start, stop,
 * change anchor and change radius, and the contact count and filter state can be read.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Map
{
    public interface IMapViewModel
    {
        bool JavaScriptEnabled { get; }
        ICustomMassDataContextItem ListContextItem { get; set; }
        string MapHtmlText { get; set; }
        IAsyncCommand<string> OnContactLinkTappedCommand { get; }
        IAsyncCommand OnMapLoadedCommand { get; }
        IAsyncCommand<string> OnMapTappedCommand { get; }
        IAsyncCommand<string> OnMarkerTappedCommand { get; }
        ICommand OnPopupClosedCommand { get; }
        IAsyncCommand<MapBounds> OnRequestMapUpdateCommand { get; }

        event EventHandler ContactsListFilteredChanged;
        event EventHandler<MapMarkerTappedEventArgs> MarkerTapped;
        event EventHandler<MapPopupStateEventArgs> OnPopupStateChanged;
        event EventHandler PopupOpened;

        Task ClearFilter();
        Task ListVisibilityChanged(bool visible);
        /// <summary>
        /// Receives both the previous and the new display class, so the implementation can react to
        /// the transition between them.
        /// </summary>
        void OnDisplayClassChanged(DisplayClass previousDisplayClass, DisplayClass newDisplayClass);
        void OnUnload();

        Task SelectRecord(MassDataListItemViewModel selectedItem);
        bool IsContactsListFiltered { get; }

        IAsyncCommand OnProximitySearchButtonPressedCommand { get; }
        IAsyncCommand OnProximitySearchDeactivateButtonPressedCommand { get; }
        ICommand OnProximitySearchChangeAnchorButtonPressedCommand { get; }
        /// <summary>
        /// Takes the new radius as an int argument.
        /// </summary>
        IAsyncCommand<int> OnProximitySearchRadiusChangeCommand { get; }

        event EventHandler<bool> ProximitySearchEnabled;
        event EventHandler<bool> ProximitySearchDialogVisibilityChanged;

        int NumberOfContactsInList { get; }
    }
}
