/*
 * Finds the local folder that holds a custom HTML editor bundle, refreshing it from the backend
 * when the session settings name an editor document. GetHtmlEditorFolderAsync lets one caller in
 * at a time and skips all server work once the session cache flag is set. Otherwise it compares
 * the server ETag with the one kept in application state. Only on a mismatch does it download the
 * archive, clear the TinyMCE folder and extract into it. Any exception is logged and turned into a
 * null result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelreRa;
using VelreRa.Caching;
using VelreRa.Logging;
using VelreRa.Storage;
using DorvaLin.Core.Base.Backend.Caching;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Storage.Files;

namespace DorvaLin.Core.DSL.ViewModel.Features.TextProcessing.HtmlEditor
{
    public class CustomHtmlEditorProvider : ICustomHtmlEditorProvider
    {
        private static readonly ILogger Logger = LogManager.Get<CustomHtmlEditorProvider>();

        private readonly ISession _session;
        private readonly IBackend _backend;
        private readonly IStorageItemRepository _storageItemRepository;
        private readonly IApplicationStates _applicationStates;
        private readonly SessionAwareSingleValueCache<bool> _editorCheckedForUpdate;
        private readonly IDeviceInfoProvider _deviceInfoProvider;

        /// <summary>
        /// Capacity one, so only one caller at a time checks, downloads or extracts into the shared
        /// folder.
        /// </summary>
        private readonly SemaphoreSlim _getCustomEditorLock = new SemaphoreSlim(1);

        private ICrossPlatformFolder TinyMceFolder => _storageItemRepository.WebContentFolder.GetSubFolder("TinyMCE");

        public CustomHtmlEditorProvider(ISession session, IBackend backend, IStorageItemRepository storageItemRepository, IApplicationStates applicationStates,
            SessionAwareSingleValueCache<bool> editorCheckedForUpdate, IDeviceInfoProvider deviceInfoProvider)
        {
            _session = session;
            _backend = backend;
            _storageItemRepository = storageItemRepository;
            _applicationStates = applicationStates;
            _editorCheckedForUpdate = editorCheckedForUpdate;
            _deviceInfoProvider = deviceInfoProvider;
        }

        public async Task<ICrossPlatformFolder> GetHtmlEditorFolderAsync()
        {
            var documentGuidAsString = _session.Settings.TextProcessing.EditorDocumentGuid;

            if (documentGuidAsString == null)
                return null;

            try
            {
                await _getCustomEditorLock.WaitAsync();

                // Once set for this session, the folder is returned without contacting the server
                // again.
                if (_editorCheckedForUpdate.IsSet)
                    return TinyMceFolder;

                // Offline before any check this session gives null, even if a previously extracted
                // editor is on disk.
                if (!_deviceInfoProvider.ConnectionToTheServerAvailable)
                    return null;

                var documentGuid = new GUID(documentGuidAsString);

                var documentEtag = await GetEditorDocumentEtagFromServer(documentGuid);

                if (!EditorUpdatedOnServer(documentEtag))
                {
                    // Marking the check done here lets later calls skip the ETag round-trip.
                    _editorCheckedForUpdate.Value = true;

                    return TinyMceFolder;
                }

                await DownloadAndExtractCustomEditor(documentGuid);

                _editorCheckedForUpdate.Value = true;

                // The ETag is stored only after extraction succeeds. A failed download keeps the
                // old value, and the next call retries because the cache flag also stays unset.
                _applicationStates.CustomHtmlEditorEtag.Value = documentEtag;

                return TinyMceFolder;
            }
            catch (Exception e)
            {
                Logger.Error("Failed to download and extract custom html editor zip", e);

                return null;
            }
            finally
            {
                _getCustomEditorLock.Release();
            }
        }
        
        private async Task DownloadAndExtractCustomEditor(GUID documentGuid)
        {
            var editorArchive = _storageItemRepository.GetTemporaryFile("EditorArchive.zip");
            
            await _backend.DownloadDocument(documentGuid, editorArchive);

            await ExtractCustomHtmlEditor(editorArchive);
        }

        private async Task<string> GetEditorDocumentEtagFromServer(GUID documentGuid)
        {
            return (await _backend.GetDataObject(ObjectTypeNames.Document, documentGuid)).ETag;
        }

        private bool EditorUpdatedOnServer(string documentEtag)
        {
            // A null stored ETag means nothing was downloaded yet. For example, stored "a1" and
            // server "b2" count as updated and trigger a download.
            return _applicationStates.CustomHtmlEditorEtag.Value == null || !_applicationStates.CustomHtmlEditorEtag.Value.Equals(documentEtag);
        }

        private async Task ExtractCustomHtmlEditor(ICrossPlatformFile editorArchive)
        {
            // Old contents are cleared first so files dropped from the new archive do not linger
            // beside the new ones.
            if (await TinyMceFolder.ExistsAsync())
                await TinyMceFolder.DeleteContentsAsync();

            using (var stream = await editorArchive.ReadStreamAsync())
            {
                await CrossArchive.ExtractAsync(stream, TinyMceFolder);
            }
        }
    }
}
