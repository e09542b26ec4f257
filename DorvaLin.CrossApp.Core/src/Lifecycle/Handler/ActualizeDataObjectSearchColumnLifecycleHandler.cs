/*
 * On login, when the offline setting is on, asks the data object database handler to refresh dirty
 * search table rows. Every other lifecycle event keeps the base class's empty behaviour.
 */
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Storage.Common.DatabaseHandler;

namespace DorvaLin.CrossApp.Core.Lifecycle.Handler
{
    public class ActualizeDataObjectSearchColumnLifecycleHandler : LifecycleHandlerBase
    {
        private readonly IDataObjectDatabaseHandler _dataObjectDatabaseHandler;
        private readonly ISettings _settings;

        public ActualizeDataObjectSearchColumnLifecycleHandler(IDataObjectDatabaseHandler dataObjectDatabaseHandler, ISettings settings)
        {
            _dataObjectDatabaseHandler = dataObjectDatabaseHandler;
            _settings = settings;
        }

        public override async Task OnLoginAsync()
        {
            // With offline mode off, the task completes without touching the database.
            if (_settings.OfflineEnabled.Value)
            {
                await _dataObjectDatabaseHandler.UpdateDirtySearchTableRows();
            }
        }
    }
}
