/*
 * Loads suggested records for one module from the backend and shows them as mass data. SetModuleId
 * has to run before a load, because the stored module id is passed unchanged to
 * GetSuggestionRecords. Each loaded list is turned into core mass data, and every object gets
 * custom caption, description and icon field handlers before it replaces the current data. On
 * selection, the full record is fetched from the repository inside the progress tracker, and the
 * passed object is used instead if the backend fails.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Summaries;
using DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Context.Item
{
    public class SuggestedRecordsMassDataContextItem : MassDataContextItem
    {
        #region Fields

        // Hardcoded Names
        private static readonly SummaryConfiguration SuggestedRecordsSummaryConfiguration = SummaryConfiguration.CreateHardcoded(
                FieldNames.DefaultCaption,
                FieldNames.DefaultDescription,
                FieldNames.DefaultIcon);

        private readonly IBackend _backend;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IDataObjectRepository _dataObjectRepository;

        /// <summary>
        /// Each item creates these handler instances once and reuses them for every object of every
        /// load.
        /// </summary>
        private readonly IFieldHandler _captionFieldHandler;
        private readonly IFieldHandler _descriptionFieldHandler;
        private readonly IFieldHandler _iconFieldHandler;

        /// <summary>
        /// Null until SetModuleId is called.
        /// </summary>
        private string _moduleId;

        #endregion

        #region Constructor

        public SuggestedRecordsMassDataContextItem(
            IBackend backend,
            ICoreDataObjectFactory coreDataObjectFactory,
            IDataObjectRepository dataObjectRepository,
            IProgressTracker progressTracker = null)
            : base(progressTracker)
        {
            _backend = backend;
            _coreDataObjectFactory = coreDataObjectFactory;
            _dataObjectRepository = dataObjectRepository;

            _captionFieldHandler = new MyDayCaptionFieldHandler();
            _descriptionFieldHandler = new MyDayDescriptionFieldHandler();
            _iconFieldHandler = new MyDayIconFieldHandler();
        }

        #endregion

        #region Public Methods

        protected override void Initialize()
        {
            base.Initialize();

            // Assigned after base.Initialize. SetCustomFieldHandlers depends on this property
            // holding the hardcoded configuration when data is loaded.
            SummaryConfiguration = SuggestedRecordsSummaryConfiguration;
        }

        public void SetModuleId(string moduleId)
        {
            _moduleId = moduleId;
        }

        #endregion

        #region Protected Methods

        protected override async Task LoadMassDataAsync()
        {
            // Cancellation and BackendException are swallowed, so a failed load keeps whatever
            // mass data was shown before. Any other exception propagates.
            try
            {
                var massData = await _backend.GetSuggestionRecords(_moduleId);
                var coreMassData = _coreDataObjectFactory.CreateCoreMassData(massData);
                // Handlers are attached before ReplaceMassData, so the objects are already set up
                // when they become the item's data.
                SetCustomFieldHandlers(coreMassData);

                ReplaceMassData(coreMassData);
            }
            catch (TaskCanceledException)
            {
            }
            catch (BackendException)
            {
            }
        }

        #endregion

        #region Private Methods

        private void SetCustomFieldHandlers(ICoreMassData coreMassData)
        {
            foreach (var coreDataObject in coreMassData.Objects)
            {
                // All three summary fields are registered as String fields under the names taken
                // from the summary configuration.
                coreDataObject.SetCustomFieldHandler(
                    SummaryConfiguration.Caption.FieldName,
                    FieldType.String,
                    _captionFieldHandler);

                coreDataObject.SetCustomFieldHandler(
                    SummaryConfiguration.Description.FieldName,
                    FieldType.String,
                    _descriptionFieldHandler);

                coreDataObject.SetCustomFieldHandler(
                    SummaryConfiguration.Icon.FieldName,
                    FieldType.String,
                    _iconFieldHandler);
            }
        }

        /// <summary>
        /// The fetch and the base selection run as one operation in the progress tracker, and the
        /// base method receives the complete object rather than the list entry.
        /// </summary>
        public override async Task SelectDataObjectAsync(ICoreDataObject dataObject)
        {
            await ProgressTracker.ExecuteAsync(async () =>
            {
                var completeDataObject = await GetCompleteCoreDataObjectAsync(dataObject);
                await base.SelectDataObjectAsync(completeDataObject);
            });
        }

        private async Task<ICoreDataObject> GetCompleteCoreDataObjectAsync(ICoreDataObject coreDataObject)
        {
            try
            {
                // The record is looked up again by object type and GGUID. On BackendException the
                // incoming object is returned, so selection still goes ahead with the list data.
                // Other exceptions propagate to the caller.
                var completeDataObject = await _dataObjectRepository.GetAsync(
                    coreDataObject.ObjectType,
                    coreDataObject.GGUID);

                return completeDataObject;
            }
            catch (BackendException)
            {
                return coreDataObject;
            }
        }

        #endregion
    }
}
