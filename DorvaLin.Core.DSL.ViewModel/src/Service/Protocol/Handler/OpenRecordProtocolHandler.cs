/*
 * Opens a single record from a protocol call registered under the id "type", such as type/<object
 * type name>/<id>. HandleCallAsync first checks that there are two path parts, strips an optional
 * 0x prefix from the id, parses it and resolves the object type name through the definition
 * repository. It then loads the data object and navigates to it. Each failure it translates
 * surfaces as a ProtocolHandlerException, whose ErrorMessageToDisplay, when set, is the text the
 * user sees.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using LorleRix.Backend.Interface;
using LorleRix.Backend.Interface.Http.Exception;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Service.Protocol.Handler {
    /// <summary>
    /// The id is compared with the call type that ProtocolHandlerService parses, so calls whose
    /// type segment is "type" are routed here.
    /// </summary>
    [ProtocolHandler("type")]
    public class OpenRecordProtocolHandler : IProtocolHandler {
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly INavigationHelper _navigationHelper;

        public OpenRecordProtocolHandler(
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IDataObjectRepository dataObjectRepository,
            INavigationHelper navigationHelper) {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _dataObjectRepository = dataObjectRepository;
            _navigationHelper = navigationHelper;
        }

        public async Task HandleCallAsync(IReadOnlyCollection<string> parts, IReadOnlyDictionary<string, string> parameters) {
            ExtractObjectTypeAndGuid(parts, out var objectType, out var guid);
            await OpenRecord(objectType, guid);
        }

        private void ExtractObjectTypeAndGuid(IReadOnlyCollection<string> parts,
            out ObjectType objectType, out GUID guid) {
            // Exactly two parts are accepted, the object type name and the record id; both
            // type/Account and type/Account/x/y fail here.
            if (parts.Count != 2) {
                throw new ProtocolHandlerException("Invalid number of parameters specified for opening a record.");
            }

            var apiObjectTypeName = (ObjectTypeName) parts.ElementAt(0);
            var guidString = parts.ElementAt(1);

            // A leading "0x" in any letter case is removed before parsing, so "0Xab" is parsed as
            // "ab".
            if (guidString.StartsWith("0x", System.StringComparison.OrdinalIgnoreCase)) {
                guidString = guidString.Substring(2);
            }

            if (!GUID.TryParse(guidString, out guid)) {
                throw new ProtocolHandlerException("Invalid GUID specified for opening a record.");
            }

            try {
                objectType = _objectTypeDefinitionRepository.ResolveByObjectTypeName(apiObjectTypeName).ObjectType;
            }
            catch (DefinitionNotFoundException) {
                throw new ProtocolHandlerException("Unknown object type specified for opening a record.") {
                    ErrorMessageToDisplay = Strings.ErrorMessageNavigateToLink
                };
            }
        }

        private async Task OpenRecord(ObjectType objectType, GUID guid) {
            try {
                var dataObject = await _dataObjectRepository.GetAsync(objectType, guid);
                // Navigation runs only once the object has been fetched.
                _navigationHelper.NavigateTo(dataObject);
            }
            catch (BackendException backendException) {
                HandleBackendException(backendException);
            }
        }

        /// <summary>
        /// Always throws. The user message is chosen in order and the first match wins: the
        /// backend's own display text, then the offline-not-found, no-connection and not-found
        /// texts. Any other backend error leaves it null, and ProtocolHandlerService then shows its
        /// generic error text.
        /// </summary>
        private void HandleBackendException(BackendException backendException) {
            string errorMessageForUser = null;
            if (!string.IsNullOrEmpty(backendException.ErrorMessageToDisplay)) {
                errorMessageForUser = backendException.ErrorMessageToDisplay;
            }
            else if (backendException is OfflineNotFoundException) {
                errorMessageForUser = Strings.ErrorMessageDataNotAvailableOffline;
            }
            else if (backendException is NoConnectionException) {
                errorMessageForUser = Strings.ErrorMessageRequireInternetConnection;
            }
            else if (backendException is NotFoundException) {
                errorMessageForUser = Strings.ErrorMessageNavigateToLink;
            }

            throw new ProtocolHandlerException("Failed getting data object when opening a record.") {
                ErrorMessageToDisplay = errorMessageForUser
            };
        }
    }
}
