using System.Windows.Input;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Watch.Content.PageItem;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal
{
    /// <summary>
    /// Page item with metadata and operations spceific to the watch simulator.
    /// </summary>
    public class WatchSimulatorPageItemViewModel
    {
        readonly WatchSimulatorViewModel _simulator;

        /// <summary>
        /// The item to display in Watch simulator.
        /// </summary>
        public IWatchPageItem Item { get; }

        /// <summary>
        /// User-friendly name of the type of this item.
        /// </summary>
        public string ItemName => Item?.GetType().Name ?? string.Empty;

        /// <summary>
        /// Command triggered when user selects this item in simulator.
        /// </summary>
        public ICommand TapCommand { get; }
      
        public WatchSimulatorPageItemViewModel(WatchSimulatorViewModel simulator, IWatchPageItem item)
        {
            _simulator = simulator;
            Item = item;
            // The command always executes; items without navigation simply ignore the tap.
            TapCommand = new SimpleCommand(OnItemSelected);
        }

        private void OnItemSelected()
        {
            // Only items that implement IWatchPageItemWithNavigation react to a tap, and a null
            // Item does nothing.
            if (Item is IWatchPageItemWithNavigation linkItem)
            {
                // The page id is passed on unchecked; _simulator must not be null.
                _simulator.NavigateToPage(linkItem.TargetPageId);
            }
        }
    }
}
