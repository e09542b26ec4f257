/*
 * Builds HistoryManipulator instances that share the injected main-thread dispatcher and layout
 * modifier service, pairing them with the window and tab passed to each Create call.
 */
using DorvaLin.Core.Framework.Common.Threading;

namespace DorvaLin.Core.Framework.Layout.History
{
    internal class HistoryManipulatorFactory : IHistoryManipulatorFactory
    {
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly ILayoutModifierService _layoutModifierService;

        public HistoryManipulatorFactory(
            IMainThreadDispatcher mainThreadDispatcher,
            ILayoutModifierService layoutModifierService)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
            _layoutModifierService = layoutModifierService;
        }

        /// <summary>
        /// Each call returns a new manipulator with its own frame list copied from the tab at that
        /// moment.
        /// </summary>
        public IHistoryManipulator Create(IParentWindow parentWindow, IManipulableTab tab) =>
            new HistoryManipulator(_mainThreadDispatcher, _layoutModifierService, parentWindow, tab);
    }
}
