using System.Threading.Tasks;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Storage.Common.Backend.Exceptions;
using DorvaLin.Core.Storage.Common.Calculators;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Common.Sync;
using DorvaLin.Core.Storage.Files.Offline;
using LorleRix.Backend.Rest;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Common.Backend
{
    /// <summary>
    /// Constructor and fields of the local backend: the OpenSync database handlers, the offline
    /// record files and the offline setting that every read and write checks first.
    /// </summary>
    public partial class DatabaseBackend
    {
        private readonly IDataObjectDatabaseHandler _dataObjectDatabaseHandler;
        private readonly IViewObjectDatabaseHandler _viewObjectDatabaseHandler;
        private readonly ILinkDatabaseHandler _linkDatabaseHandler;
        private readonly ILinkHierarchyDatabaseHandler _linkHierarchyDatabaseHandler;
        private readonly ISyncDatabaseHandler _syncDatabaseHandler;
        private readonly ISalesListDatabaseHandler _salesListDatabaseHandler;
        private readonly IOfflineFileRepository _offlineFileRepository;
        private readonly ILocalCalculators _localCalculators;
        private readonly ISettings _settings;

        public DatabaseBackend(IDataObjectDatabaseHandler dataObjectDatabaseHandler, IViewObjectDatabaseHandler viewObjectDatabaseHandler,
            ILinkDatabaseHandler linkDatabaseHandler, ILinkHierarchyDatabaseHandler linkHierarchyDatabaseHandler, ISyncDatabaseHandler syncDatabaseHandler,
            ISalesListDatabaseHandler salesListDatabaseHandler, IOfflineFileRepository offlineFileRepository, ILocalCalculators localCalculators, ISettings settings)
        {
            _dataObjectDatabaseHandler = dataObjectDatabaseHandler;
            _viewObjectDatabaseHandler = viewObjectDatabaseHandler;
            _linkDatabaseHandler = linkDatabaseHandler;
            _linkHierarchyDatabaseHandler = linkHierarchyDatabaseHandler;
            _syncDatabaseHandler = syncDatabaseHandler;
            _salesListDatabaseHandler = salesListDatabaseHandler;
            _offlineFileRepository = offlineFileRepository;
            _localCalculators = localCalculators;
            _settings = settings;
        }

        /// <summary>
        /// The local store answers only while offline mode is on (the same setting the offline
        /// manager switches).
        /// </summary>
        private void CheckOfflineStatus()
        {
            if (!_settings.OfflineEnabled.Value)
            {
                throw new OfflineNotEnabledException();
            }
        }

        /// <summary>
        /// Opens a stored offline file of a record; a file that was never stored is not found.
        /// </summary>
        private async Task<BinaryResponse> OpenOfflineFileAsync(ObjectTypeName objectTypeName, GUID gguid, string fileId)
        {
            var file = _offlineFileRepository.RecordFiles.GetOfflineFile(objectTypeName, gguid, fileId);
            if (file == null || !await file.ExistsAsync())
            {
                throw new OfflineNotFoundException();
            }

            return new BinaryResponse(await file.ReadStreamAsync())
            {
                ContentType = file.ContentType,
                ContentLength = await file.GetSizeAsync()
            };
        }
    }
}
