using System;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Service.ErrorHandling;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.Framework.Form;
using LorleRix.Backend;
using LorleRix.DomainEntity;


namespace DorvaLin.Core.DSL.ViewModel.Widget.Map {
    public class MapHtmlFrameViewModelHelper : IMapHtmlFrameViewModelHelper {
        #region private fields

        /// <summary>
        /// The data object repository
        /// </summary>
        private readonly IDataObjectRepository _dataObjectRepository;
        /// <summary>
        /// The map service
        /// </summary>
        private readonly IMapService _mapService;
        /// <summary>
        /// The backend
        /// </summary>
        private readonly IBackend _backend;
        /// <summary>
        /// The core data object factory
        /// </summary>
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        /// <summary>
        /// The navigation helper
        /// </summary>
        private readonly INavigationHelper _navigationHelper;
        /// <summary>
        ///     The error handler
        /// </summary>
        private readonly IGeneralExceptionHandler _generalExceptionHandler;

        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        #endregion


        #region constructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="MapHtmlFrameViewModelHelper" /> class.
        /// </summary>
        /// <param name="dataObjectRepository">The data object repository.</param>
        /// <param name="mapService">The map service.</param>
        /// <param name="backend">The backend.</param>
        /// <param name="coreDataObjectFactory">The core data object factory.</param>
        /// <param name="navigationHelper">The navigation helper.</param>
        /// <param name="generalExceptionHandler">The error handler.</param>
        /// <param name="objectTypeDefinitionRepository">The object type definition repository.</param>
        public MapHtmlFrameViewModelHelper(IDataObjectRepository dataObjectRepository, IMapService mapService, IBackend backend, ICoreDataObjectFactory coreDataObjectFactory, INavigationHelper navigationHelper, IGeneralExceptionHandler generalExceptionHandler, IObjectTypeDefinitionRepository objectTypeDefinitionRepository) {
            _dataObjectRepository = dataObjectRepository;
            _mapService = mapService;
            _backend = backend;
            _coreDataObjectFactory = coreDataObjectFactory;
            _navigationHelper = navigationHelper;
            _generalExceptionHandler = generalExceptionHandler;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
        }

        #endregion


        #region interface implementation

        /// <summary>Handles the contact detail opening.</summary>
        /// <param name="guid">The unique GUID of the contact.</param>
        /// <param name="ownerForm">The owner form.</param>
        /// <returns>A task which allows this method to be awaited.</returns>
        public async Task HandleContactDetailOpening(GUID guid, IFormViewModel ownerForm) {
            // The contact is loaded as an address object, and the detail form opens only if that
            // load returns a record.
            await DownloadDataObjectAsync(guid, new SimpleCommand<ICoreDataObject>(coreDataObject => _navigationHelper.NavigateTo(coreDataObject, ownerForm, null)));
        }


        public async Task HandleDisplayList(string sessionId, string geoTitleId, string clusterCategory, IFormViewModel ownerForm, string orderBy) {
          try {
            // Records for the tapped location are fetched from the backend with the given cluster
            // category and sort order, then wrapped as mass data for the list view.
            var dataObjectList = await _backend.GetListForLocation(sessionId, geoTitleId, clusterCategory, orderBy, true);

            var massData = _coreDataObjectFactory.CreateCoreMassData(dataObjectList, null);


            _navigationHelper.NavigateToMassData(massData, ownerForm, null);
          }
          catch (BackendException backendException) {
            _generalExceptionHandler.HandleOnAction(backendException);
          }
        }



        /// <summary>Handles the directions opening.</summary>
        /// <param name="guid">The unique GUID of the contact.</param>
        /// <returns>A task which allows this method to be awaited.</returns>
        public async Task HandleDirectionsOpeningAsync(GUID guid) {
            // The record is downloaded first, and only a found record is passed on to the external
            // map app.
            await DownloadDataObjectAsync(guid, new SimpleCommand<ICoreDataObject>(OpenExternalMapAppForNavigation));
        }

        #endregion


        #region private methods

        /// <summary>Opens the external map application for navigation.</summary>
        /// <param name="coreDataObject">The core data object.</param>
        private void OpenExternalMapAppForNavigation(ICoreDataObject coreDataObject) {
            var target = new ExternalMapTarget(coreDataObject);

            // The last argument is always passed as an empty string; the four address parts come
            // from the one address set chosen in the constructor.
            _mapService.NavigateTo(target.Street, target.Town, target.Country, target.ZipCode, string.Empty);
        }

        /// <summary>Downloads the data object asynchronous.</summary>
        /// <param name="guid">The unique GUID of the contact.</param>
        /// <param name="command">The command.</param>
        /// <returns>A task which allows this method to be awaited.</returns>
        private async Task DownloadDataObjectAsync(GUID guid, SimpleCommand<ICoreDataObject> command) {
            try {
                var coreDataObject = await GetDataObjectAsync(guid);

                // A missing record ends the call silently, so neither navigation nor the external
                // map app is triggered.
                if (coreDataObject == null) {
                    return;
                }

                // The command runs only after the download succeeded, so callers' actions always
                // receive a non-null record.
                command.Execute(coreDataObject);
            }
            catch (BackendException backendException) {
                _generalExceptionHandler.HandleOnAction(backendException);
            }
        }

        /// <summary>Gets the address data object asynchronous.</summary>
        /// <param name="guid">The unique GUID of the contact.</param>
        /// <returns>A task which supplies a core data object for address.</returns>
        private async Task<ICoreDataObject> GetDataObjectAsync(GUID guid) {
            // If no address object type is defined, null is returned without a backend call, and
            // the caller then ends quietly with no navigation and no error.
            if (!_objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Address, out ObjectType objectType)) {
                return null;
            }

            return await _dataObjectRepository.GetAsync(objectType, guid, null);
        }

        #endregion


        #region Nested types
        //ReSharper disable UnusedAutoPropertyAccessor.Local
        private class ExternalMapTarget {
            private readonly ICoreDataObject _coreDataObject;
            /// <summary>
            /// Used when the record carries no preferred address index, so the first address set is
            /// read.
            /// </summary>
            private readonly int _fieldIndex = 1;

            public ExternalMapTarget(ICoreDataObject coreDataObject) {
                _coreDataObject = coreDataObject;

                // StandardAddressIndex is zero-based and selects which numbered address set is
                // preferred; if the field is absent or null, the default _fieldIndex of 1 stays,
                // so the first address set is used.
                var index = coreDataObject[FieldNames.Address.StandardAddressIndex]?.GetValue<int?>();

                if (index.HasValue) {
                    // incrementing here because the index (between 0 and 3) must be calculated by one 
                    // to get the associated address field (between 1 and 4)   
                    _fieldIndex = index.Value + 1;
                }
            }

            /// <summary>
            /// The field name is built from the prefix and _fieldIndex, e.g. an index value of 2
            /// gives _fieldIndex 3 and reads STREET3. Town, Country and ZipCode follow the same
            /// pattern, so all four parts come from the same address set.
            /// </summary>
            public string Street => _coreDataObject[(FieldName)$"STREET{_fieldIndex}"].GetValue<string>();

            public string Town => _coreDataObject[(FieldName)$"TOWN{_fieldIndex}"].GetValue<string>();

            public string Country => _coreDataObject[(FieldName)$"COUNTRY{_fieldIndex}"].GetValue<string>();

            public string ZipCode => _coreDataObject[(FieldName)$"ZIP{_fieldIndex}"].GetValue<string>();
        }
        //ReSharper restore UnusedAutoPropertyAccessor.Local
        #endregion
    }
}
