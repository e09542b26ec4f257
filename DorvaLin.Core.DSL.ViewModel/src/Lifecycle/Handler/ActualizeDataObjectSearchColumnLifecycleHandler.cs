/*
 * Refreshes stored search data after login; the lifecycle service runs this handler at the same
 * time as the other handlers and logs any exception it throws without stopping them.
 */
namespace DorvaLin.Core.DSL.ViewModel.Lifecycle.Handler
{
    using System.Linq;
    using System.Threading.Tasks;

    using Base.Setting;

    using Storage.Common.DatabaseHandler;

    /// <summary>
    /// Only the login event is overridden here.
    /// </summary>
    public class ActualizeDataObjectSearchColumnLifecycleHandler : LifecycleHandlerBase
    {
        private readonly IDataObjectDatabaseHandler _dataObjectDatabaseHandler;
        private readonly ISettings _settings;

        public ActualizeDataObjectSearchColumnLifecycleHandler(IDataObjectDatabaseHandler dataObjectDatabaseHandler, ISettings settings)
        {
            _dataObjectDatabaseHandler = dataObjectDatabaseHandler;
            _settings = settings;
        }

        /// <summary>
        /// Runs only when offline mode is on; the database handler picks the search rows to rewrite.
        /// </summary>
        public override async Task OnLoginAsync()
        {
            if (!_settings.OfflineEnabled.Value)
            {
                return;
            }

            // Awaited so that a failure reaches the service's per-handler logging instead of being
            // lost.
            await _dataObjectDatabaseHandler.UpdateDirtySearchTableRows();
        }
    }
}
