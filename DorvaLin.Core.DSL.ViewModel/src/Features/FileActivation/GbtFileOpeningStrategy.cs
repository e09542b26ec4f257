/*
 * Opens a .gbt file by reading its text, parsing it into an object type name and a list of GUIDs,
 * fetching the matching records from the backend, and navigating to a mass-data view of them.
 * ProcessFileAsync reads the file and hands the text to ProcessContent. ProcessContent runs its
 * checks in a fixed order and stops at the first one that fails, showing an error dialog for the
 * first three. GUIDs that the server does not return are still added as placeholder objects, so
 * they appear in the resulting view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Storage;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.DSL.ViewModel.Service.ErrorHandling;
using DorvaLin.Core.DSL.ViewModel.Service.MediaPicking;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.EntityParser;
using LorleRix.DomainEntity.Gbt;
using Query = LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.ViewModel.Features.FileActivation
{
    [FileOpeningStrategyFor(".gbt")]
    [FileOpeningStrategyFor(".GBT")]
    public class GbtFileOpeningStrategy : IFileOpeningStrategy
    {
        private readonly IGbtFileParser _gbtFileParser;
        private readonly IWindowManager _windowManager;
        private readonly IBackend _backend;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IFieldResolverService _fieldResolverService;
        private readonly INavigationHelper _navigationHelper;
        private readonly IMediaPicker _mediaPicker;
        private readonly IGeneralExceptionHandler _generalExceptionHandler;
        private readonly IDialogManager _dialogManager;

        public GbtFileOpeningStrategy(IGbtFileParser gbtFileParser
                                      , IWindowManager windowManager
                                      , IBackend backend
                                      , ICoreDataObjectFactory coreDataObjectFactory
                                      , IObjectTypeDefinitionRepository objectTypeDefinitionRepository
                                      , IFieldResolverService fieldResolverService
                                      , INavigationHelper navigationHelper
                                      , IMediaPicker mediaPicker
                                      , IGeneralExceptionHandler generalExceptionHandler
                                      , IDialogManager dialogManager)
        {
            _gbtFileParser = gbtFileParser;
            _windowManager = windowManager;
            _backend = backend;
            _coreDataObjectFactory = coreDataObjectFactory;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _fieldResolverService = fieldResolverService;
            _navigationHelper = navigationHelper;
            _mediaPicker = mediaPicker;
            _generalExceptionHandler = generalExceptionHandler;
            _dialogManager = dialogManager;
        }

        public async Task ProcessFileAsync(ICrossPlatformFile crossPlatformFile)
        {
            var content = await crossPlatformFile.ReadStringAsync();
            await ProcessContent(content);
        }

        private async Task ProcessContent(string content)
        {
            // This check runs before any parsing. While a popup is open or the media picker is
            // busy, the user gets an error dialog and the file is not processed at all.
            if (_windowManager.Window.HasPopup || _mediaPicker.InUse)
            {
                _dialogManager.ShowDialog(Strings.ErrorTitle, Strings.GbtImportNavigationBlockedErrorText);
                return;
            }

            // A parser failure that raises ArgumentException arrives here as null.
            var gbtFileContent = GetGbtFileContent(content);
            if (gbtFileContent == null)
            {
                _dialogManager.ShowDialog(Strings.ErrorTitle, Strings.GbtImportCouldNotReadFileErrorText);
                return;
            }

            var objectType = ObtainObjectType(gbtFileContent);
            if (objectType == null)
            {
                _dialogManager.ShowDialog(Strings.ErrorTitle, Strings.GbtImportCouldNotReadFileErrorText);
                return;
            }

            // No dialog is shown for a null result. Backend errors are already reported inside
            // GetDataObjectList.
            var coreMassData = await GetCoreMassData(objectType, gbtFileContent.Guids);
            if (coreMassData == null)
                return;

            _navigationHelper.NavigateToMassData(coreMassData);
        }

        private ObjectType ObtainObjectType(GbtFileContent gbtFileContent)
        {
            // An object type name that the repository does not know yields null. ProcessContent
            // reports this with the same "could not read file" message as a parse failure.
            if (!_objectTypeDefinitionRepository.TryGetObjectType(gbtFileContent.ObjectTypeName, out var objectType))
            {
                return null;
            }

            return objectType;
        }

        private GbtFileContent GetGbtFileContent(string content)
        {
            try
            {
                // Only ArgumentException is turned into null. Any other exception from the parser
                // propagates to the caller of ProcessFileAsync.
                return _gbtFileParser.Parse(content);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// The fields fetched are those resolved for a list of this object type. The server result
        /// is then extended with placeholders for the missing GUIDs. If the backend call fails, the
        /// list comes back empty, so every GUID from the file becomes a placeholder.
        /// </summary>
        private async Task<ICoreMassData> GetCoreMassData(ObjectType objectType, List<GUID> guidList)
        {
            var requiredFields = _fieldResolverService.ResolveFieldsForList(objectType);
            var dataObjectListFromServer = await GetDataObjectList(objectType.Name, guidList, requiredFields);

            var dataObjectListNotAvailableFromServer = GetNotAvailableDataObjects(objectType.Name, dataObjectListFromServer, guidList);
            dataObjectListFromServer.AddRange(dataObjectListNotAvailableFromServer.Objects);

            return _coreDataObjectFactory.CreateCoreMassData(dataObjectListFromServer, objectType);
        }

        private IDataObjectList GetNotAvailableDataObjects(ObjectTypeName objectTypeName, IDataObjectList dataObjectListFromServer, IEnumerable<GUID> guidListFromGbt)
        {
            // A GUID counts as missing when no server object's GGUID equals it. For example, file
            // GUIDs A, B, C with server results A and C leave only B. Duplicates in the file are
            // not removed, so a missing GUID listed twice gets two placeholders.
            var notAvailableGuids = guidListFromGbt
                .Where(guidFromGbt => dataObjectListFromServer.Objects.All(guidFromServer => (GUID) guidFromServer.GGUID != guidFromGbt))
                .ToList();

            var notAvailableDataObjects = new DataObjectList();

            foreach (var guid in notAvailableGuids)
            {
                var notAvailableDataObject = new DataObject(objectTypeName);
                // A placeholder carries only its object type and GGUID. All other fields stay
                // unset.
                notAvailableDataObject.SetField((FieldName) "GGUID", guid);
                notAvailableDataObjects.AddObject(notAvailableDataObject);
            }

            return notAvailableDataObjects;
        }

        private async Task<DataObjectList> GetDataObjectList(ObjectTypeName objectTypeName, IEnumerable<GUID> guids, IReadOnlyCollection<FieldName> requiredFields)
        {
            Query.Query query = null;

            // When guids is null, no filter is built and the query is passed to the backend as
            // null.
            if (guids != null)
            {
                // Each GUID becomes one equality filter on GGUID, and the filters are joined with
                // Or. This fetches every listed record in a single request.
                var filterList = guids.Select(guid => new Query.ComparisonFilter.GuidAsStringComparisonFilter((FieldName) "GGUID", Query.ComparisonOperator.Equal, guid)).Cast<Query.IQueryFilter>();
                var logicFilter = new Query.LogicFilter(Query.LogicFilterType.Or, filterList);
                query = new Query.Query {Filter = logicFilter, TeamFilter = TeamFilter.CreateAllAccessible(objectTypeName)};
            }

            try
            {
                return await _backend.GetDataObjectList(objectTypeName, query, fields: requiredFields);
            }
            catch (BackendException backendException)
            {
                // Backend errors go to the general exception handler and are then treated as an
                // empty result. Cancellation below returns an empty result silently, without
                // involving the handler.
                _generalExceptionHandler.HandleOnAction(backendException);
                return new DataObjectList();
            }
            catch (TaskCanceledException)
            {
                return new DataObjectList();
            }
        }
    }
}
