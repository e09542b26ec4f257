using System;
using System.IO;
using System.Threading.Tasks;
using VelreRa.Storage;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Features.FileActivation;
using DorvaLin.Core.DSL.ViewModel.Features.LinkActivation;
using DorvaLin.Core.DSL.ViewModel.Features.ProtocolActivation;

namespace DorvaLin.CrossApp.Core.Services.Activation
{
    /// <summary>
    /// Carries out what the platform hands to the app from outside: links of the app's own scheme
    /// (e.g. a login link) go to the protocol handlers, other links to the link activation, files
    /// to the file opening. A call that needs a session waits until a session is shown.
    /// </summary>
    internal class ActivationService : IActivationService
    {
        private const string IMPORT_FOLDER = "Import";

        private readonly IAppSpecificStrings _appSpecificStrings;
        private readonly IProtocolHandlerService _protocolHandlerService;
        private readonly ILinkActivationService _linkActivationService;
        private readonly IFileOpeningService _fileOpeningService;
        private readonly IStorageProvider _storageProvider;
        private readonly IInternalAppViewModel _appViewModel;

        public ActivationService(IAppSpecificStrings appSpecificStrings, IProtocolHandlerService protocolHandlerService, ILinkActivationService linkActivationService,
            IFileOpeningService fileOpeningService, IStorageProvider storageProvider, IInternalAppViewModel appViewModel)
        {
            _appSpecificStrings = appSpecificStrings;
            _protocolHandlerService = protocolHandlerService;
            _linkActivationService = linkActivationService;
            _fileOpeningService = fileOpeningService;
            _storageProvider = storageProvider;
            _appViewModel = appViewModel;
        }

        public void OpenUri(Uri uri)
        {
            if (uri == null)
            {
                return;
            }

            if (string.Equals(uri.Scheme, _appSpecificStrings.ProtocolScheme, StringComparison.OrdinalIgnoreCase))
            {
                // The handlers get the call without the scheme, e.g. "login?serverAddress=...".
                var protocolCall = uri.GetComponents(UriComponents.Host | UriComponents.Port | UriComponents.PathAndQuery | UriComponents.Fragment, UriFormat.UriEscaped);
                RunWhenPossible(_protocolHandlerService.RequiresSession(protocolCall), () => _protocolHandlerService.HandleCall(protocolCall));
            }
            else
            {
                RunWhenPossible(_linkActivationService.RequiresSession(uri), () => _linkActivationService.HandleCall(uri));
            }
        }

        public bool CanOpenFile(string path, FileOpeningIntent intent)
        {
            return _fileOpeningService.CanOpenFile(Path.GetExtension(path), intent);
        }

        public void OpenFile(string path, FileOpeningIntent intent = FileOpeningIntent.Open)
        {
            RunWhenPossible(true, () => _fileOpeningService.OpenFile(path, intent));
        }

        public async Task<string> ImportFileAsync(string filename, Stream stream)
        {
            var importFolder = _storageProvider.CacheFolder.GetSubFolder(IMPORT_FOLDER);
            await importFolder.EnsureExistsAsync();

            var file = importFolder.GetFile(Path.GetFileName(filename));
            await file.WriteStreamAsync(stream);

            return file.Path;
        }

        /// <summary>
        /// Runs the action now, or, when it needs a session and none is shown, once one is.
        /// </summary>
        private void RunWhenPossible(bool requiresSession, Action action)
        {
            if (!requiresSession || _appViewModel.IsSessionShown)
            {
                action();
                return;
            }

            EventHandler onSessionShown = null;
            onSessionShown = (sender, args) =>
            {
                _appViewModel.SessionShown -= onSessionShown;
                action();
            };
            _appViewModel.SessionShown += onSessionShown;
        }
    }
}
