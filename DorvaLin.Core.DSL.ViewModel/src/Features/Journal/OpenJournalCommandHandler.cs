/*
 * Handles a command, bound by a string identifier, that opens a journal view for the data object
 * the command was invoked on. CanExecute allows the command only when the server offers the
 * journal endpoint, the session owner holds a privileged operation, and the source is a saved data
 * object that is not a report. ExecuteAsync re-runs that check, fetches the source object again,
 * and builds a JournalPage from the injected services plus the object's type and GGUID. It then
 * shows that page as an overlay popup. All work happens synchronously, and each returned task is
 * already completed.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Common.Web.Hosting;
using DorvaLin.Core.Framework.Common.Web.Interop;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.DSL.Model;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Features.Journal
{
    /// <summary>
    /// The attribute ties this handler to the command identifier given as its argument.
    /// </summary>
    [HandlerForCommand("smartdesign.base.open_journal")]
    public class OpenJournalCommandHandler : CommandHandler
    {
        /// <summary>
        /// The constructor stores these services and nothing changes them afterwards. CanExecute
        /// reads _serverFeatureSet and _session, and _session is never passed on. _windowManager
        /// and _popupViewModelFactory are used directly to show the popup and are also handed to
        /// JournalPage.
        /// </summary>
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IWindowManager _windowManager;
        private readonly IWebViewChannelBuilderFactory _webViewChannelBuilderFactory;
        private readonly IWebHostingSessionFactory _webHostingSessionFactory;
        private readonly ICrossControlFactory _crossControlFactory;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly ISession _session;
        private readonly IBackend _backend;
        private readonly IDateFormatter _dateFormatter;
        private readonly IValueFormatterService _valueFormatterService;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IServerFeatureSet _serverFeatureSet;

        public OpenJournalCommandHandler(
            ICrossControlFactory crossControlFactory,
            IMainThreadDispatcher mainThreadDispatcher,
            ISession session,
            IBackend backend,
            IDateFormatter dateFormatter,
            IValueFormatterService valueFormatterService,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IServerFeatureSet serverFeatureSet,
            IWebViewChannelBuilderFactory webViewChannelBuilderFactory,
            IWebHostingSessionFactory webHostingSessionFactory,
            IWindowManager windowManager,
            IPopupViewModelFactory popupViewModelFactory)
        {
            _webViewChannelBuilderFactory = webViewChannelBuilderFactory;
            _webHostingSessionFactory = webHostingSessionFactory;
            _crossControlFactory = crossControlFactory;
            _mainThreadDispatcher = mainThreadDispatcher;
            _session = session;
            _backend = backend;
            _dateFormatter = dateFormatter;
            _valueFormatterService = valueFormatterService;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _serverFeatureSet = serverFeatureSet;
            _popupViewModelFactory = popupViewModelFactory;
            _windowManager = windowManager;
        }

        /// <summary>
        /// The order of the short-circuit chain matters. dataObject is only usable once
        /// TryGetSourceObject has returned true, so the IsNew and report checks must stay after it.
        /// </summary>
        public override CommandCanExecuteState CanExecute()
        {
            // check if endpoint is available
            if (!_serverFeatureSet.DataObjectJournalEndpoint.IsAvailable ||
                // check if privileged operation is available
                !_session.Owner.IsPrivilegedOperationAvailable("ALLOWJOURNALVIEW") ||
                // check if source object is a valid DataObject
                !ExecutionContext.TryGetSourceObject(out ICoreDataObject dataObject) ||
                // check if source is not new
                dataObject.IsNew ||
                // check if source is not a report
                dataObject.ObjectTypeName == ObjectTypeNames.Report)
            {
                // Every failing condition gives the same result, so callers cannot tell which
                // check rejected the command.
                return CommandCanExecuteState.NotExecutable;
            }

            return CommandCanExecuteState.Executable;
        }

        /// <summary>
        /// Nothing here awaits, so the whole method runs on the caller's thread before returning.
        /// </summary>
        public override Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default)
        {
            // do a final can execute
            if (CanExecute() != CommandCanExecuteState.Executable)
            {
                // Execution context or server state may have changed since the command was last
                // queried, so the gate is checked again rather than trusted.
                return Task.FromResult(CommandResult.Failure);
            }

            // find the dataobject
            if (!ExecutionContext.TryGetSourceObject(out ICoreDataObject dataObject))
            {
                // The object CanExecute obtained is local to it, so it is looked up again here.
                // Its value may only be used after a true result.
                return Task.FromResult(CommandResult.Failure);
            }

            // create the page view model
            var page = new JournalPage(
                _crossControlFactory,
                _mainThreadDispatcher,
                _backend,
                _dateFormatter,
                _valueFormatterService,
                _objectTypeDefinitionRepository,
                _webViewChannelBuilderFactory,
                _webHostingSessionFactory,
                _windowManager,
                _popupViewModelFactory,
                dataObject.ObjectType,
                dataObject.GGUID);

            // open the page
            _windowManager.ShowPopup(_popupViewModelFactory.CreateFromPage(page, PopupStyle.Overlay));

            // Success is returned as soon as ShowPopup returns; it does not wait for the popup to
            // close.
            return Task.FromResult(CommandResult.Success);
        }
    }
}
