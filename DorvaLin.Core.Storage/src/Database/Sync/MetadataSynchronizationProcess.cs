/*
 * Refreshes app definitions and then pulls all other metadata from the online backend into local
 * storage. Sync first awaits SyncApps, which runs the app.json synchronizer and keeps the object
 * type names, scripting definition and in-app definitions it reports in three fields. Only after
 * that are the fixed metadata synchronizers created and started, because several of them take
 * those fields as constructor input. An object-type metadata job is added when new type names
 * exist, and all jobs are awaited together. Because the fields are overwritten on each Sync,
 * overlapping calls on one instance would share and replace that state.
 */
using VelreRa.Storage;
using LorleRix.DomainEntity.Synchronization;
using VelreRa.Util;
using VelreRa.Logging;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using LorleRix.Backend.Interface;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.Scripting;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Common.Sync;
using DorvaLin.Core.Storage.Database.Sync.Synchronizer;
using DorvaLin.Core.Storage.LocalFileStorage;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Database.Sync
{
    public sealed class MetadataSynchronizationProcess : IMetadataSynchronizationProcess
    {
        private readonly IMetadataDatabaseHandler _metadataDatabaseHandler;
        private readonly IDataObjectDatabaseHandler _dataObjectDatabaseHandler;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IOnlineBackend _onlineBackend;
        private readonly IFeatureSet _featureSet;
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
        private readonly IOfflineFileRepository _offlineFileRepository;
        private readonly IDeviceDependentSizeCalculator _deviceDependentSizeCalculator;
        private readonly IDeviceInfoProvider _deviceInfoProvider;

        public MetadataSynchronizationProcess(
            IMetadataDatabaseHandler metadataDatabaseHandler,
            IDataObjectDatabaseHandler dataObjectDatabaseHandler,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IOnlineBackend onlineBackend,
            IFeatureSet featureSet,
            IDateTimeInfoProvider dateTimeInfoProvider,
            IOfflineFileRepository offlineFileRepository,
            IDeviceDependentSizeCalculator deviceDependentSizeCalculator,
            IDeviceInfoProvider deviceInfoProvider)
        {
            this._metadataDatabaseHandler = metadataDatabaseHandler;
            this._dataObjectDatabaseHandler = dataObjectDatabaseHandler;
            this._objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            this._onlineBackend = onlineBackend;
            this._featureSet = featureSet;
            this._dateTimeInfoProvider = dateTimeInfoProvider;
            this._offlineFileRepository = offlineFileRepository;
            this._deviceDependentSizeCalculator = deviceDependentSizeCalculator;
            this._deviceInfoProvider = deviceInfoProvider;
        }

        /// <summary>
        /// These three fields are written by SyncApps and read by CreateMetadataSynchronizers and
        /// Sync, so they are only meaningful after SyncApps has completed.
        /// </summary>
        private List<ObjectTypeName> _newObjectTypeNames;
        private ScriptingDefinition _newScriptingDefinition;
        private IDictionary<string, InAppDefinition> _newApps;

        public async Task<bool> Sync(
            SyncType syncType = SyncType.FormSyncData,
            CancellationToken? cancellationToken = null)
        {
            // Request-sync calls return false without contacting the backend or touching stored
            // metadata.
            if (syncType == SyncType.RequestSyncData)
            {
                return false;
            }

            // Must finish before the synchronizers are created, otherwise they would be built with
            // the previous run's or null app data.
            await SyncApps(cancellationToken);

            // Checked between the app phase and the parallel phase so a cancellation during
            // SyncApps does not start the remaining jobs.
            cancellationToken?.ThrowIfCancellationRequested();

            // The iterator is lazy, so each synchronizer is constructed here after SyncApps and
            // its Run is started as soon as it is yielded; ToList forces all of them to start
            // before any is awaited.
            List<Task> syncJobs = CreateMetadataSynchronizers().Select(synchronization => synchronization.Run(cancellationToken)).ToList();

            // With a null or empty name list no object-type metadata job is added, so only the
            // fixed synchronizers run.
            if (this._newObjectTypeNames != null && this._newObjectTypeNames.Any())
            {
                syncJobs.Add(this.SyncObjectTypeMetaData(this._newObjectTypeNames, cancellationToken));
            }

            // WhenAll waits for every job, so one failing job does not stop the others, and its
            // exception surfaces only after all have finished.
            await Task.WhenAll(syncJobs);
            return true;
        }


        private async Task SyncApps(CancellationToken? cancellationToken)
        {
            //Sync app.json
            AppJsonSynchronizer appsJsonSynchronizer = IOC.Construct<AppJsonSynchronizer>();
            await appsJsonSynchronizer.Run(cancellationToken);

            AppJsonSynchronizer.UpdatedDefinitions definitions = await appsJsonSynchronizer.GetUpdatedDefinitionsAsync();

            // Stays null when the definitions carry no object types; Distinct keeps one entry per
            // name when several definition keys share a name.
            _newObjectTypeNames = definitions.ObjectTypeDefinitions?.Keys.Select(objectType => objectType.Name).Distinct().ToList();
            _newScriptingDefinition = definitions.ScriptingDefinition;

            _newApps = definitions.InAppDefinitions;
        }

        private async Task SyncObjectTypeMetaData(List<ObjectTypeName> appsJsonFromServer, CancellationToken? cancellationToken)
        {
            var sync = new ObjectTypeMetaDataSynchronizer(appsJsonFromServer, this._objectTypeDefinitionRepository, this._onlineBackend, this._metadataDatabaseHandler, this._dataObjectDatabaseHandler, this._featureSet);
            await sync.Run(cancellationToken);
        }

        /// <summary>
        /// Order here is only the start order; the jobs run concurrently once started in Sync.
        /// </summary>
        private IEnumerable<ISynchronizer> CreateMetadataSynchronizers()
        {
            yield return new AddressFieldRelationsSynchronizer(this._onlineBackend, this._metadataDatabaseHandler);
            yield return new GeneralSettingsSynchronizer(this._onlineBackend, this._metadataDatabaseHandler);
            yield return new DossierSettingsSynchronizer(this._onlineBackend, this._metadataDatabaseHandler, this._featureSet);
            yield return new SmartSearchSettingsSynchronizer(this._onlineBackend, this._metadataDatabaseHandler);
            yield return new UserSelfSynchronizer(this._onlineBackend, this._metadataDatabaseHandler);
            yield return new UsersSynchronizer(this._onlineBackend, this._metadataDatabaseHandler);
            yield return new UsersWithObjectTypesSynchronizer(this._onlineBackend, this._metadataDatabaseHandler, this._newObjectTypeNames, this._featureSet);
            yield return new GroupsSynchronizer(this._onlineBackend, this._metadataDatabaseHandler);
            yield return new GroupsWithObjectTypesSynchronizer(this._onlineBackend, this._metadataDatabaseHandler, this._newObjectTypeNames, this._featureSet);
            yield return new ResourcesSynchronizer(this._onlineBackend, this._metadataDatabaseHandler);
            yield return new ResourcesWithObjectTypesSynchronizer(this._onlineBackend, this._metadataDatabaseHandler, this._newObjectTypeNames, this._featureSet);
            yield return new ServerVersionSynchronizer(this._onlineBackend, this._metadataDatabaseHandler);
            yield return new TagListSynchronizer(this._onlineBackend, this._metadataDatabaseHandler, this._featureSet);
            yield return new PublicHolidaysSynchronizer(this._onlineBackend, this._metadataDatabaseHandler, this._dateTimeInfoProvider);
            yield return IOC.Construct<ServerPropertySynchronizer>();
            yield return new ScriptLibrariesSynchronizer(this._onlineBackend, this._metadataDatabaseHandler, this._newScriptingDefinition);
            yield return new AppIconSynchronizer(this._onlineBackend, this._offlineFileRepository, this._deviceDependentSizeCalculator, this._deviceInfoProvider, this._featureSet, this._newApps);
        }
    }
}
