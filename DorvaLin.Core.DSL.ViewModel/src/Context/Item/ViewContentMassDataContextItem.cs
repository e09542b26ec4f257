/*
 * Shows the records of a saved view as paged mass data. SetSourceView supplies the view, which
 * provides the caption, the default sort order and the display columns.
 * GetColumnConfigurationsAsync reads View.Data directly, so the view must be set first. Each page
 * load queries the backend with the view guid, the search term, the tags and the ordering. After a
 * successful page without a search term, the local backend is checked for whether the offline copy
 * of the view exceeds the sync record limit. Clone rebuilds an item with the same services, view,
 * paging, query, search criteria, data and message.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Storage.Common.Backend;
using DorvaLin.Core.Storage.Common.Backend.Exceptions;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.DSL.ViewModel.Context.Item
{
    public class ViewContentMassDataContextItem : DataObjectMassDataContextItem
    {
        /// <summary>
        /// Used only for the offline record-count check and handed on in Clone.
        /// </summary>
        private readonly ILocalBackend _localBackend;

        #region Public Properties

        public ICoreViewObject View { get; private set; }
        /// <summary>
        /// Null while no view has been set.
        /// </summary>
        public GUID ViewGuid => View?.GGUID;

        /// <summary>
        /// Tag search needs both the base condition and the server's view content filtering
        /// feature.
        /// </summary>
        public override bool TagSearchAvailable => base.TagSearchAvailable && ServerFeatureSet.ViewContentFiltering.IsAvailable;

        #endregion

        #region Constructor

        public ViewContentMassDataContextItem(
            IBackend backend,
            ICoreDataObjectFactory coreDataObjectFactory,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IFieldResolverService fieldResolverService,
            IDataObjectRepository dataObjectRepository,
            IValueFormatterService valueFormatterService,
            ILocalBackend localBackend,
            IServerFeatureSet serverFeatureSet)
            : base(backend, coreDataObjectFactory, objectTypeDefinitionRepository, fieldResolverService, dataObjectRepository, valueFormatterService, serverFeatureSet)
        {
            _localBackend = localBackend;
        }

        #endregion

        #region Public Methods

        public void SetSourceView(ICoreViewObject coreViewObject)
        {
            View = coreViewObject;
            // The view must not be null here, because ViewName is read immediately.
            Caption = View.ViewName;
        }

        #endregion

        #region Protected Methods

        protected override System.Collections.Generic.IReadOnlyList<IQueryOrdering> GetDefaultOrdering()
        {
            // Returns null when there is no view or the view has no data.
            return View?.Data?.SortOrder;
        }

        protected override Task<System.Collections.Generic.IReadOnlyCollection<ColumnConfiguration>> GetColumnConfigurationsAsync()
        {
            return Task.FromResult(CreateColumnConfigurations(View.Data?.DisplayColumns));
        }

        protected override async Task LoadPagedMassDataAsync(int pageIndex, int entriesPerPage)
        {
            // The message is reset first, so failure paths that set nothing (cancellation,
            // BackendException, or no connection without a search term) end with no message
            // instead of a stale one.
            Message = MassDataMessage.None;

            var fieldsToLoad = ResolveFieldsToLoad(FieldResolverService, ObjectType);

            try
            {
                var dataObjectList = await Backend.GetViewContent(
                    ObjectType.Name,
                    ViewGuid,
                    SearchTerm?.Replace('*', '%'),
                    CreateBackendTags(SearchedTags),
                    fieldsToLoad,
                    CustomOrdering,
                    pageIndex,
                    entriesPerPage);

                var coreMassData = CoreDataObjectFactory.CreateCoreMassData(dataObjectList, ObjectType);

                UpdatePagedMassData(pageIndex, coreMassData);

                // The search message is assigned after the offline check; GetSearchMessage keeps
                // a notification set by it.
                await SetOfflineViewMessage();
                Message = this.GetSearchMessage();
            }
            catch (OfflineNotSupportedException)
            {
                Message = MassDataMessage.OfflineNotSupported;
            }
            catch (NoConnectionException)
            {
                // With no connection, a message is shown only while searching. Plain browsing
                // leaves the message as None.
                if (!string.IsNullOrEmpty(SearchTerm))
                {
                    Message = MassDataMessage.OfflineNotSupported;
                }
            }
            catch (TaskCanceledException)
            {
            }
            catch (BackendException)
            {
            }
        }

        private async Task SetOfflineViewMessage()
        {
            // Searches skip the offline check, and the search message set afterwards is the one
            // shown.
            if (!string.IsNullOrEmpty(SearchTerm))
            {
                return;
            }

            // Any exception from the local backend is swallowed, and the message stays unchanged.
            try
            {
                var offlineView = await _localBackend.GetViewObject(ObjectType.Name, ViewGuid);

                // A missing sync configuration falls back to a default SyncConfiguration, so its
                // view settings are still available.
                var syncConfiguration = await _localBackend.GetSyncConfiguration() ?? new SyncConfiguration();
                var viewSettings = syncConfiguration.Settings.View;
                if (viewSettings.ExceedsOfflineRecordCount(offlineView))
                {
                    // The info text is formatted with ViewRecordLimit. For example, a limit of 500
                    // puts 500 into the notification string.
                    Message = new MassDataMessage(
                        MassDataMessageType.Info,
                         string.Format(DorvaLin.Core.Base.Resource.Strings.Strings.NotificationOfflineToManyRecordsInView, viewSettings.ViewRecordLimit));
                }
            }
            catch
            {
            }
        }

        #endregion

        #region Overrides of ContextItem

        public override IContextItem Clone()
        {
            var contextItem = new ViewContentMassDataContextItem(
                Backend,
                CoreDataObjectFactory,
                ObjectTypeDefinitionRepository,
                FieldResolverService,
                DataObjectRepository,
                ValueFormatterService,
                _localBackend,
                ServerFeatureSet);

            // Initialize runs before the other fields are copied. View is assigned directly rather
            // than through SetSourceView, which is why the caption is copied separately
            // afterwards.
            contextItem.Initialize(Definition);
            contextItem.View = View;
            contextItem.PageSize = PageSize;
            contextItem.Query = Query;

            // Custom ordering is copied only when it was explicitly set on this item.
            if (CustomOrderingSet)
            {
                contextItem.SetCustomOrdering(CustomOrdering);
            }

            contextItem.Caption = Caption;

            contextItem.SetSearchCriteria(SearchTerm, SearchedTags);

            if (MassData != null)
            {
                // The clone gets its own CoreMassData container built from the current objects.
                // Nothing is copied when no data has been loaded.
                contextItem.ReplaceMassData(new CoreMassData(MassData.Objects));
            }
            contextItem.Message = Message;

            return contextItem;
        }

        #endregion
    }
}
