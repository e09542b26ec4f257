/*
 * Handles the "type" protocol call, which either opens an existing record or starts creating a new
 * one. The first path part names the object type and must resolve to a known definition before the
 * second part is read. The second part is either "new" or a record ID. Opening loads the record
 * from the data repository and navigates to it, turning backend failures into
 * ProtocolHandlerExceptions with a user-facing message. Creating checks the create permission,
 * then runs a "new" command chosen from the type and the optional subtype query parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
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

namespace DorvaLin.Core.DSL.ViewModel.Features.ProtocolActivation.Handler
{
    /// <summary>
    /// Protocol handler for opening records from links.
    /// </summary>
    /// <remarks>
    /// Link format: .../type/00000000-0000-0000-0000-000000000000 to open. The guid part may not be formatted with
    /// dashes and a preceding '0x', but will still be parsed correctly.
    /// 
    /// Links can also be used to create new records by specifying:
    /// .../type/new[?subtype=subtype] to open up a new record creation dialog. The optional "subtype" parameters
    /// can be used for all record types, but only "company" and "cardscanner" have an effect for Addresses, and "archive" for Documents.
    /// This can be used to place links into web pages.
    /// </remarks>
    [ProtocolHandler("type", RequiresSession = true)]
    public class OpenRecordProtocolHandler : IProtocolHandler
    {
        private readonly IObjectTypeDefinitionRepository  _objectTypeDefinitionRepository;

        private readonly IDataObjectRepository _dataObjectRepository;

        private readonly INavigationHelper _navigationHelper;

        private readonly ICommandHandlerFactory _commandHandlerFactory;

        public OpenRecordProtocolHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
                                     IDataObjectRepository dataObjectRepository,
                                     INavigationHelper navigationHelper,
                                     ICommandHandlerFactory commandHandlerFactory)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _dataObjectRepository = dataObjectRepository;
            _navigationHelper = navigationHelper;
            _commandHandlerFactory = commandHandlerFactory;
        }

        public async Task HandleCallAsync(IReadOnlyCollection<string> parts, IReadOnlyDictionary<string, string> parameters)
        {
            // The type is checked first, so an unknown type fails with the navigate-to-link
            // message even when the ID part is "new".
            ObjectTypeName objectType = ExtractObjectType(parts);

            IObjectTypeDefinition objectTypeDefinition = GetObjectTypeDefinition(objectType);
           
            string id = ExtractId(parts);           
           
            // Case is ignored, so "NEW" or "New" also start record creation instead of being
            // parsed as an ID.
            if (string.Equals(id, "new", StringComparison.InvariantCultureIgnoreCase))
            {
                // A missing subtype becomes an empty string, which selects the default command for
                // every object type below.
                if (!parameters.TryGetValue("subtype", out string subType))
                {
                    subType = string.Empty;
                }                       
                  

                await CreateRecordAsync(objectTypeDefinition, subType);
            }
            else
            {
                // Allow hex notation with preceding 0x and strip it
                if (id.StartsWith("0x", StringComparison.InvariantCultureIgnoreCase))
                {
                    id = id.Substring(2);
                }

                // An ID the parser rejects ends in a ProtocolHandlerException without a display
                // message, so the service shows its generic error text.
                if (!GUID.TryParse(id, out GUID guid))
                {
                    throw new ProtocolHandlerException($"Unknown type protocol parameter \"{id}\".");
                }

                await OpenRecordAsync(objectTypeDefinition.ObjectType, guid);
            }
        }

        /// <summary>
        /// Rejects a call with only a type part or with three or more parts. That exception carries
        /// no display message.
        /// </summary>
        private ObjectTypeName ExtractObjectType(IReadOnlyCollection<string> parts)
        {
            // Expected parts is just two arguments
            if (parts.Count != 2)
            {
                throw new ProtocolHandlerException("Invalid number of parameters specified for opening a record.");
            }

            // The explicit conversion turns the already unescaped path part into an object type
            // name; whether such a type exists is checked separately.
            ObjectTypeName objectType = (ObjectTypeName)parts.ElementAt(0);

            return objectType;
        }

        private IObjectTypeDefinition GetObjectTypeDefinition(ObjectTypeName type)
        {
            // Unknown types carry ErrorMessageToDisplay, so the user sees the navigate-to-link
            // message instead of the generic error.
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(type, out IObjectTypeDefinition objectTypeDefinition))
            {
                throw new ProtocolHandlerException("Unknown object type specified for opening a record.")
                {
                    ErrorMessageToDisplay = Strings.ErrorMessageNavigateToLink
                };
            }

            return objectTypeDefinition;
        }

        private string ExtractId(IReadOnlyCollection<string> parts)
        {
            // Relies on ExtractObjectType having run first, which guarantees exactly two parts;
            // with fewer parts ElementAt would throw.
            return parts.ElementAt(1);
        }

        private async Task OpenRecordAsync(ObjectType objectType, GUID guid)
        {
            try
            {
                // Only BackendException is translated here; any other failure from loading or
                // navigation passes unchanged to the calling service.
                ICoreDataObject dataObject = await _dataObjectRepository.GetAsync(objectType, guid);

                _navigationHelper.NavigateTo(dataObject);
            }
            catch (BackendException backendException)
            {
                HandleBackendException(backendException);
            }
        }

        private void HandleBackendException(BackendException backendException)
        {
            // Always ends by throwing, wrapping the chosen display message in a
            // ProtocolHandlerException. An explicit message on the backend exception wins.
            // Otherwise the first matching exception type below decides, so the order matters when
            // an exception fits more than one branch. Any other case leaves the message null, and
            // the service falls back to its generic error text.
            string errorMessage = null;

            if (!string.IsNullOrEmpty(backendException.ErrorMessageToDisplay))
            {
                errorMessage = backendException.ErrorMessageToDisplay;
            }
            else if (backendException is OfflineNotFoundException)
            {
                errorMessage = Strings.ErrorMessageDataNotAvailableOffline;
            }
            else if (backendException is NoConnectionException)
            {
                errorMessage = Strings.ErrorMessageRequireInternetConnection;
            }
            else if (backendException is NotFoundException)
            {
                errorMessage = Strings.ErrorMessageNavigateToLink;
            }

            throw new ProtocolHandlerException("Failed getting data object when opening a record.")
            {
                ErrorMessageToDisplay = errorMessage
            };
        }

        private async Task CreateRecordAsync(IObjectTypeDefinition objectTypeDefinition, string subType)
        {
            // Permission is checked before any subtype is looked at, so a type the user may not
            // create fails the same way for every subtype.
            if (!objectTypeDefinition.CanCreate)
            {
                throw new ProtocolHandlerException($"User is not allowed to create record of type {objectTypeDefinition.ObjectType.Name}.")
                {
                    ErrorMessageToDisplay = Strings.ErrorMessageNoPermission
                };
            }

            // Address sub-types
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
                // Only standard form allowed at the moment.
                await CallNewCommandAsync("smartdesign.base.new", objectTypeDefinition.ObjectType);
            }
        }

        private async Task CreateAddressAsync(ObjectType objectType, string subType)
        {
            string commandId;

            // The subtype is lowercased with the invariant culture, so "Company" and "COMPANY"
            // also match. Null, empty or unknown subtypes fall to the contact command.
            switch (subType?.ToLowerInvariant())
            {
                case "company":
                    commandId = "smartdesign.address.new_company";
                    break;
                case "cardscanner":
                    commandId = "smartdesign.address.new_from_businesscard";
                    break;
                default:
                    commandId = "smartdesign.address.new_contact";
                    break;
            }

            await CallNewCommandAsync(commandId, objectType);
        }

        private async Task CreateDocumentAsync(ObjectType objectType, string subType)
        {
            string commandId;
            // Uses the same case-insensitive match as for addresses. Every subtype other than
            // "archive", including an empty one, creates a memo document.
            if (subType?.ToLowerInvariant() == "archive")
            {
                commandId = "smartdesign.document.new_archive_document";
            }
            else
            {
                commandId = "smartdesign.document.new_memo_document";
            }

            await CallNewCommandAsync(commandId, objectType);
        }

        private async Task CallNewCommandAsync(string commandId, ObjectType objectType)
        {
            // The command runs with the shared empty execution context. The override callback sets
            // the object type to create on the command's parameters.
            await _commandHandlerFactory.ExecuteOnceAsync<NewCommandParameters>(
                                            commandId,
                                            EmptyCommandExecutionContext.Default,
                                            new CommandParametersOverride<NewCommandParameters>(parameters =>
                                            {
                                                parameters.ObjectTypeToCreate = objectType;
                                            }));
        }
    }
}
