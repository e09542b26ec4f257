/*
 * Command list popups are built here. Each new CommandListPopup receives the four services this
 * factory got at construction, together with either command ids or command handlers and a caption.
 * Callers therefore only supply what the list should show, while the factory supplies the shared
 * widget, app construct, popup and window services.
 */
using DorvaLin.Core.Framework;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Widget;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;

namespace DorvaLin.Core.DSL.ViewModel.Layout.Popup.CommandLists
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
    public class CommandListPopupFactory : ICommandListPopupFactory
    {
        private readonly IWidgetViewModelFactory _widgetViewModelFactory;
        private readonly IAppConstructFactory _appConstructFactory;
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IWindowManager _windowManager;

        public CommandListPopupFactory(IWidgetViewModelFactory widgetViewModelFactory, IAppConstructFactory appConstructFactory,
            IPopupViewModelFactory popupViewModelFactory, IWindowManager windowManager)
        {
            _widgetViewModelFactory = widgetViewModelFactory;
            _appConstructFactory = appConstructFactory;
            _popupViewModelFactory = popupViewModelFactory;
            _windowManager = windowManager;
        }

        /// <summary>
        /// Each call returns a new popup, and the factory keeps no reference to it. The id sequence
        /// is passed on as given and is not enumerated here.
        /// </summary>
        public ICommandListPopup Create(IEnumerable<string> commandIds, string caption)
        {
            return new CommandListPopup(_widgetViewModelFactory, _appConstructFactory, _popupViewModelFactory,
                _windowManager, commandIds, caption);
        }

        /// <summary>
        /// This overload mirrors the id overload but takes ready handler objects. As there, the
        /// sequence is not enumerated in this method, only forwarded.
        /// </summary>
        public ICommandListPopup Create(IEnumerable<ICommandHandler> commandHandlers, string caption)
        {
            return new CommandListPopup(_widgetViewModelFactory, _appConstructFactory, _popupViewModelFactory,
                _windowManager, commandHandlers, caption);
        }
    }
}
