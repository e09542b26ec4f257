/*
 * Dispatches each request by its runtime type to one service. Phone calls, e-mails and web
 * addresses go straight to their services. A record request first resolves its object type by
 * name, then loads the record by its Guid and navigates to it from the source form. Any request
 * type not matched, including null, throws NotSupportedException, as does an unknown object type
 * name. Only the phone call and record paths are awaited; the e-mail and web address calls are
 * plain synchronous calls.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.DSL.ViewModel.Service.PhoneCall;
using DorvaLin.Core.Framework.Common.Interaction.Requests;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Service
{
    /// <summary>
    /// Carries out the interaction requests of a form: a phone call, an e-mail, a web address or
    /// opening a record.
    /// </summary>
    public class InteractionRequestExecutor : IInteractionRequestExecutor
    {
        private readonly IPhoneCallService _phoneCallService;
        private readonly IMessagingService _messagingService;
        private readonly ISystemServices _systemServices;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly INavigationHelper _navigationHelper;

        public InteractionRequestExecutor(
            IPhoneCallService phoneCallService,
            IMessagingService messagingService,
            ISystemServices systemServices,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IDataObjectRepository dataObjectRepository,
            INavigationHelper navigationHelper)
        {
            _phoneCallService = phoneCallService;
            _messagingService = messagingService;
            _systemServices = systemServices;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _dataObjectRepository = dataObjectRepository;
            _navigationHelper = navigationHelper;
        }

        public async Task ExecuteAsync(IFormViewModel sourceForm, InteractionRequest request)
        {
            // The first case whose type matches wins; a null request matches no case and reaches
            // default.
            switch (request)
            {
                case MakePhoneCallInteractionRequest phoneCall:
                    // The call also gets the form's primary data object, or null when there is
                    // none.
                    await _phoneCallService.CallAsync(phoneCall.PhoneNumber, GetFormDataObject(sourceForm));
                    break;
                case SendEmailInteractionRequest email:
                    _messagingService.SendEmail(email.Email);
                    break;
                case OpenUrlInteractionRequest url:
                    _systemServices.OpenUrl(url.Url);
                    break;
                case OpenRecordInteractionRequest record:
                    // The name must resolve before anything is loaded; an unknown name fails here
                    // and nothing is fetched.
                    if (!_objectTypeDefinitionRepository.TryGetObjectType(record.ObjectTypeName, out var objectType))
                    {
                        throw new NotSupportedException($"Unknown object type {record.ObjectTypeName}.");
                    }

                    var dataObject = await _dataObjectRepository.GetAsync(objectType, record.Guid);
                    _navigationHelper.NavigateTo(dataObject, sourceForm);
                    break;
                default:
                    // With a null request the null-conditional gives a null name, so the message
                    // shows an empty type name.
                    throw new NotSupportedException($"Interaction request {request?.GetType().Name} is not supported.");
            }
        }

        private static ICoreDataObject GetFormDataObject(IFormViewModel sourceForm)
        {
            IContextItemWithDataObject contextItem = null;
            // A null form, a null context or no primary item all give null; the data object is
            // read only after TryGetPrimary returns true.
            return sourceForm?.Context != null && sourceForm.Context.TryGetPrimary(out contextItem) ? contextItem.DataObject : null;
        }
    }
}
