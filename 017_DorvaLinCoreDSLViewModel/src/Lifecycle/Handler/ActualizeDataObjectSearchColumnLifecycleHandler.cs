namespace DorvaLin.Core.DSL.ViewModel.Lifecycle.Handler
{
    using System.Linq;
    using System.Threading.Tasks;

    using Base.Setting;

    using Storage.Common.DatabaseHandler;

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
        /// Runs only when offline mode is on, and rewrites search rows only if some object types
        /// are marked dirty.
        /// </summary>
        public override async Task OnLoginAsync()
        {
            if (!_settings.OfflineEnabled.Value)
            {
                return;
            }

            if ((await _dataObjectDatabaseHandler.GetDirtySearchColumnObjectTypeNames()).Any())
            {
                await _dataObjectDatabaseHandler.UpdateDirtySearchTableRows();
            }
        }
    }
}
