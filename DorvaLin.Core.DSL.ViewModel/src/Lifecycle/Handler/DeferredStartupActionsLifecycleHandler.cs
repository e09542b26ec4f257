/*
 * Runs deferred work whenever the main app starts or returns to the foreground. In both cases it
 * first opens a pending file, then handles deferred protocol calls. The same two calls are
 * repeated in both hooks, so any pending request is picked up on either event.
 */
using DorvaLin.Core.DSL.ViewModel.Service.FileOpening;
using DorvaLin.Core.DSL.ViewModel.Service.Protocol;

namespace DorvaLin.Core.DSL.ViewModel.Lifecycle.Handler
{
    public class DeferredStartupActionsLifecycleHandler : LifecycleHandlerBase
    {
        private readonly IFileOpeningService _fileOpeningService;
        private readonly IProtocolHandlerService _protocolHandlerService;

        public DeferredStartupActionsLifecycleHandler(IFileOpeningService fileOpeningService, IProtocolHandlerService protocolHandlerService)
        {
            _fileOpeningService = fileOpeningService;
            _protocolHandlerService = protocolHandlerService;
        }

        public override void OnAppMainStarted()
        {
            _fileOpeningService.OpenPendingFile();
            _protocolHandlerService.HandleDeferredCalls();
        }

        public override void OnAppMainGetIntoForeground()
        {
            _fileOpeningService.OpenPendingFile();
            _protocolHandlerService.HandleDeferredCalls();
        }
    }
}
