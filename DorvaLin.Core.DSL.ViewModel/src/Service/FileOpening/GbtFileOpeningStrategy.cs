/*
 * Opens a .gbt file as a list of data objects. The file text is parsed into an object type name
 * and a list of GUIDs, and the type is resolved through the definition repository. The objects are
 * then fetched from the backend with the fields the type's list summary needs, and the result is
 * shown through mass-data navigation. A blocked state, an unreadable file or an unknown type shows
 * an error dialog and stops, while an unresolvable field list stops silently. GUIDs the backend
 * does not return are still shown as placeholder objects that hold only their GGUID.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelreRa.Storage;
using DorvaLin.Core.Base.Setting.Value;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.Framework.Layout;
using LorleRix.Backend.Interface;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.EntityParser;
using LorleRix.DomainEntity.Gbt;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;
using IDataObject = LorleRix.DomainEntity.IDataObject;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.GeneralExceptionHandling;

namespace DorvaLin.Core.DSL.ViewModel.Service.FileOpening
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
        private readonly ISystemServices _systemServices;
        private readonly IGeneralExceptionHandler _generalExceptionHandler;
        private readonly IDialogManager _dialogManager;

        public GbtFileOpeningStrategy(
            IGbtFileParser gbtFileParser,
            IWindowManager windowManager,
            IBackend backend,
            ICoreDataObjectFactory coreDataObjectFactory,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IFieldResolverService fieldResolverService,
            INavigationHelper navigationHelper,
            ISystemServices systemServices,
            IGeneralExceptionHandler generalExceptionHandler,
            IDialogManager dialogManager)
        {
            _gbtFileParser = gbtFileParser;
            _windowManager = windowManager;
            _backend = backend;
            _coreDataObjectFactory = coreDataObjectFactory;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _fieldResolverService = fieldResolverService;
            _navigationHelper = navigationHelper;
            _systemServices = systemServices;
            _generalExceptionHandler = generalExceptionHandler;
            _dialogManager = dialogManager;
        }

        /// <summary>
        /// The whole file is read into one string before any check runs, so it is read even when
        /// the import is then blocked.
        /// </summary>
        public async Task ProcessFileAsync(ICrossPlatformFile crossPlatformFile, FileOpeningParameters parameters = null)
        {
            string content = await crossPlatformFile.ReadStringAsync();
            await ProcessContent(content, parameters);
        }

        private async Task ProcessContent(string content, FileOpeningParameters parameters = null)
        {
            // Import is refused while a pop-up is open or media is in use, because it ends in
            // navigation; the error text names navigation as blocked.
            if (_windowManager.Window.HasPopup || _systemServices.IsMediaInUse)
            {
                _dialogManager.ShowDialog(Strings.ErrorTitle, Strings.GbtImportNavigationBlockedErrorText);
                return;
            }

            // A parse that throws ArgumentException comes back as null and gets the same
            // could-not-read dialog as an unknown object type below.
            GbtFileContent gbtFileContent = GetGbtFileContent(content);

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

            // Null here means no field list could be resolved, and no dialog is shown in that
            // case; a failed backend call does not produce null.
            ICoreMassData coreMassData = await GetCoreMassData(objectType, gbtFileContent.Guids);
            if (coreMassData == null)
            {
                return;
            }

            _navigationHelper.NavigateToMassData(coreMassData);
        }

        /// <summary>
        /// Only DefinitionNotFoundException becomes null; any other exception from the repository
        /// propagates to the caller.
        /// </summary>
        private ObjectType ObtainObjectType(GbtFileContent gbtFileContent)
        {
            try
            {
                return _objectTypeDefinitionRepository.ResolveByObjectTypeName(gbtFileContent.ObjectTypeName).ObjectType;
            }
            catch (DefinitionNotFoundException)
            {
                return null;
            }
        }

        private GbtFileContent GetGbtFileContent(string content)
        {
            try
            {
                return _gbtFileParser.Parse(content);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds the list in two steps: server objects first, then placeholders for GUIDs the
        /// server did not return, appended to the same list. Example: if the file lists A, B and C
        /// and the server returns A and C, the result is A, C and a placeholder for B. If the
        /// backend call fails, the server list is empty and every GUID becomes a placeholder.
        /// </summary>
        private async Task<ICoreMassData> GetCoreMassData(ObjectType objectType, List<GUID> guidList)
        {
            var requiredFieldNames = GetRequiredFieldNames(objectType);

            if (requiredFieldNames == null)
            {
                return null;
            }

            IDataObjectList dataObjectListFromServer = await GetDataObjectList(objectType.Name, guidList, requiredFieldNames);
            IDataObjectList  dataObjectListFromGbt= GetNotAvailableDataObjects(objectType.Name, dataObjectListFromServer, guidList);
            dataObjectListFromServer.AddRange(dataObjectListFromGbt.Objects);

            return _coreDataObjectFactory.CreateCoreMassData(dataObjectListFromServer, objectType);
        }

        /// <summary>
        /// Each file GUID is compared with the GGUID of every server object. Duplicates in the file
        /// are kept, so a GUID listed twice and missing on the server yields two placeholders.
        /// </summary>
        private IDataObjectList GetNotAvailableDataObjects(ObjectTypeName objectTypeName, IDataObjectList dataObjectListFromServer, IEnumerable<GUID> guidListFromGbt)
        {
            var notAvailableIds = guidListFromGbt
                .Where(guidFromGbt => dataObjectListFromServer.Objects.All(guidFromServer => (GUID) guidFromServer.GGUID != guidFromGbt)).ToList();

            DataObjectList dataObjectList = new DataObjectList();

            foreach (GUID notAvailableId in notAvailableIds)
            {
                // A placeholder carries only the object type and GGUID; no other field is set.
                DataObject dataObject = new DataObject(objectTypeName);
                dataObject.SetField((FieldName)"GGUID", notAvailableId);
                dataObjectList.AddObject(dataObject);
            }

            return dataObjectList;
        }

        private async Task<IDataObjectList> GetDataObjectList(ObjectTypeName objectTypeName, IEnumerable<GUID> guids,
            IEnumerable<FieldName> requiredFields)
        {
            // Builds one GGUID equality filter per GUID and joins them with OR, so a single query
            // asks for all GUIDs at once.
            IEnumerable<IQueryFilter> filters = guids.Select(guid => new GuidAsStringComparisonFilter((FieldName)"GGUID", ComparisonOperator.Equal, guid)).Cast<IQueryFilter>();
            LogicFilter logicFilter = new LogicFilter(LogicFilterType.Or, filters);

            Query query = new Query {Filter = logicFilter};
            try
            {
                // Only the field names resolved from the list summary are requested, converted to
                // strings.
                return await _backend.GetDataObjectList(objectTypeName, query, "", 1, 100, requiredFields.Select(field => (string)field));
            }
            catch (BackendException backendException)
            {
                // A backend error is reported through the general handler and then treated as no
                // results, so the import still goes on with placeholders.
                _generalExceptionHandler.HandleOnAction(backendException);
                return new DataObjectList();
            }
            catch (TaskCanceledException)
            {
                // A cancelled request is treated as no results and is not reported.
                return new DataObjectList();
            }
        }

        /// <summary>
        /// Resolves the type's definition and asks the field resolver for the fields its list
        /// summary needs. A null return stops the import in GetCoreMassData.
        /// </summary>
        private IEnumerable<FieldName> GetRequiredFieldNames(ObjectType objectType)
        {
            ObjectTypeDefinition objectTypeDefinition = _objectTypeDefinitionRepository.ResolveByObjectType(objectType);
            return _fieldResolverService.ResolveFieldsForList(objectTypeDefinition.ObjectType.Name,
                objectTypeDefinition.ListSummary);
        }
    }
}
