/*
 * Handles activation links marked with the "type" key, whose two parts are an object type name and
 * either "new" or a record GUID. For a GUID it loads the record through the data object repository
 * and navigates to it. Backend failures while loading become a LinkActivationHandlerException with
 * a user-facing message. For "new" it checks create permission, chooses a command id from the
 * object type and the optional "subtype" parameter, and runs that command once with the object
 * type set in its parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Command;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.Storage.Common.Backend.Exceptions;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Features.LinkActivation.Handler
{
    [LinkActivationHandler("type", RequiresSession = true)]
    public class OpenRecordLinkActivationHandler : ILinkActivationHandler
    {       
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly INavigationHelper _navigationHelper;
        private readonly ICommandHandlerFactory _commandHandlerFactory;

        public OpenRecordLinkActivationHandler(
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, 
            IDataObjectRepository dataObjectRepository, 
            INavigationHelper navigationHelper,
            ICommandHandlerFactory commandHandlerFactory)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _dataObjectRepository = dataObjectRepository;
            _navigationHelper = navigationHelper;
            _commandHandlerFactory = commandHandlerFactory;
        }

        /// <summary>
        /// A null or empty parts collection returns without doing anything, while any other count
        /// than two is rejected. For example, parts ["Address", "new"] with parameter
        /// subtype=company ends in the "smartdesign.address.new_company" command.
        /// </summary>
        public async Task HandleCallAsync(IReadOnlyCollection<string> parts, IReadOnlyDictionary<string, string> parameters)
        {
            if (parts?.Any() != true)
            {
                return;
            }

            if (parts.Count != 2)
            {
                throw new UnrecognizedActivationLinkException();
            }

            var objectTypeName = (ObjectTypeName)parts.ElementAt(0);
            // An unknown type name fails before the second part is even inspected, so a malformed
            // identifier on an unknown type still reports the unknown type.
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectTypeName, out var objectTypeDefinition))
            {
                throw new LinkActivationHandlerException("Unknown object type specified for opening a record.")
                {
                    ErrorMessageToDisplay = Strings.ErrorMessageNavigateToLink
                };
            }

            var identifierString = parts.ElementAt(1);
            // "new" is matched case-insensitively and is tested before GUID parsing, so "NEW" or
            // "New" also creates a record.
            if (string.Equals(identifierString, "new", StringComparison.OrdinalIgnoreCase))
            {
                // A missing subtype becomes an empty string, which falls through to the default
                // command of each creation branch.
                var subType = parameters.TryGetValue("subtype", out var value) ? value : string.Empty;
                await CreateRecordAsync(objectTypeDefinition, subType);
            }
            else if (GUID.TryParse(identifierString, out var guid))
            {
                await OpenRecordAsync(objectTypeDefinition.ObjectType, guid);
            }
            else
            {
                // Reached when the second part is neither "new" nor a parsable GUID.
                throw new UnrecognizedActivationLinkException();
            }
        }

        private async Task OpenRecordAsync(ObjectType objectType, GUID guid)
        {
            try
            {
                // Load data
                var dataObject = await _dataObjectRepository.GetAsync(objectType, guid);

                // Display
                _navigationHelper.NavigateTo(dataObject);
            }
            catch (BackendException backendException)
            {
                // Only BackendException is translated here; any other exception from loading or
                // navigation propagates unchanged.
                HandleBackendException(backendException);
            }
        }

        /// <summary>
        /// Always throws. A message already set on the backend exception takes precedence, then the
        /// specific exception types are tested in the order written. Any other backend exception
        /// leaves the message null.
        /// </summary>
        private void HandleBackendException(BackendException backendException)
        {
            string message = null;
            if (!string.IsNullOrEmpty(backendException.ErrorMessageToDisplay))
            {
                message = backendException.ErrorMessageToDisplay;
            }
            else if (backendException is OfflineNotFoundException)
            {
                message = Strings.ErrorMessageDataNotAvailableOffline;
            }
            else if (backendException is NoConnectionException)
            {
                message = Strings.ErrorMessageRequireInternetConnection;
            }
            else if (backendException is NotFoundException)
            {
                message = Strings.ErrorMessageNavigateToLink;
            }

            throw new LinkActivationHandlerException("Failed getting data object when opening a record.")
            {
                ErrorMessageToDisplay = message
            };
        }
        
        private async Task CreateRecordAsync(IObjectTypeDefinition objectTypeDefinition, string subType)
        {
            // Permission is checked before any command is chosen, so a type without create rights
            // never reaches command dispatch whatever the subtype.
            if (!objectTypeDefinition.CanCreate)
            {
                throw new LinkActivationHandlerException($"User is not allowed to create record of type {objectTypeDefinition.ObjectType.Name}.")
                {
                    ErrorMessageToDisplay = Strings.ErrorMessageNoPermission
                };
            }

            // Only Address and Document use the subtype to pick a command; every other type runs
            // the generic new command and ignores the subtype.
            if (objectTypeDefinition.ObjectType.Name == ObjectTypeNames.Address)
            {
                await CreateAddressAsync(objectTypeDefinition.ObjectType, subType);
            }
            else if (objectTypeDefinition.ObjectType.Name == ObjectTypeNames.Document)
            {
                await CreateDocumentAsync(objectTypeDefinition.ObjectType, subType);
            }
            else
            {
                await CallNewCommandAsync("smartdesign.base.new", objectTypeDefinition.ObjectType);
            }
        }

        private async Task CreateAddressAsync(ObjectType objectType, string subType)
        {
            string commandName;
            // The subtype is compared in lower case, so "CardScanner" maps to the business card
            // command. Null, empty or unknown values create a contact.
            switch (subType?.ToLowerInvariant())
            {
                case "company":
                    commandName = "smartdesign.address.new_company";
                    break;
                case "cardscanner":
                    commandName = "smartdesign.address.new_from_businesscard";
                    break;
                default:
                    commandName = "smartdesign.address.new_contact";
                    break;
            }
            await CallNewCommandAsync(commandName, objectType);
        }

        private async Task CreateDocumentAsync(ObjectType objectType, string subType)
        {
            string commandName;
            // Only "archive", in any letter case, selects the archive document command; every
            // other value, including empty, creates a memo document.
            if (subType?.ToLowerInvariant() == "archive")
            {
                commandName = "smartdesign.document.new_archive_document";
            }
            else
            {
                commandName = "smartdesign.document.new_memo_document";
            }
            await CallNewCommandAsync(commandName, objectType);
        }

        private async Task CallNewCommandAsync(string commandId, ObjectType objectType)
        {
            // Runs the command once with the default empty execution context. The override only
            // sets ObjectTypeToCreate on the command's parameters, so the created record type
            // follows the resolved object type rather than the command id.
            await _commandHandlerFactory.ExecuteOnceAsync<NewCommandParameters>(commandId, Command.ExecutionContext.EmptyCommandExecutionContext.Default,
                new CommandParametersOverride<NewCommandParameters>(parameters => parameters.ObjectTypeToCreate = objectType));
        }
    }
}
