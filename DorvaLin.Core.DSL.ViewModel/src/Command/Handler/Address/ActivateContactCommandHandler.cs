/*
 * Handles the activate-contact command by filling in the activation-specific members of a shared
 * activate/deactivate base handler. The base class receives the data, window, factory, server
 * feature and device services. This class adds the string resources for its dialog texts and the
 * backend for the contact-person call. Every member here is an override, so when each one is used
 * is decided by the base class.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Address
{
    [HandlerForCommand("smartdesign.address.activate_contact")]
    public class ActivateContactCommandHandler : ActivateDeactivateContactCommandHandlerBase
    {
        private readonly IAppSpecificStrings _appSpecificStrings;
        private readonly IBackend _backend;

        /// <summary>
        /// Activation supplies false as the new value for the deactivated field.
        /// </summary>
        protected override bool DeactivatedFieldNewValue => false;
        /// <summary>
        /// Only this title comes from the shared Strings resource. The remaining texts are read
        /// from the injected IAppSpecificStrings on each access, because they are expression-bodied
        /// properties.
        /// </summary>
        protected override string CompanyActionWithContactPersonsTitle => Strings.AddressDeactivationActivateContactPersonsDialogTitle;
        protected override string CompanyActionWithContactPersonsMessage => _appSpecificStrings.AddressDeactivationActivateCompanyWithContactPersonsMessage;
        protected override string CompanyActionWithoutContactPersonsTitle => _appSpecificStrings.AddressDeactivationActivateCompany;
        protected override string CompanyActionWithoutContactPersonsMessage => _appSpecificStrings.AddressDeactivationActivateCompanyWithoutContactPersonsMessage;
        /// <summary>
        /// The offline case reuses the title of the case without contact persons; only the message
        /// differs.
        /// </summary>
        protected override string CompanyActionWithoutContactPersonsOfflineTitle => _appSpecificStrings.AddressDeactivationActivateCompany;
        protected override string CompanyActionWithoutContactPersonsOfflineMessage => _appSpecificStrings.AddressDeactivationActivateCompanyOfflineMessage;

        public ActivateContactCommandHandler(
            IDataObjectRepository dataObjectRepository,
            IWindowManager windowManager,
            ICoreDataObjectFactory coreDataObjectFactory,
            IServerFeatureSet serverFeatureSet,
            IDeviceInfoProvider deviceInfoProvider,
            IAppSpecificStrings appSpecificStrings,
            IBackend backend)
        :
            base(dataObjectRepository, windowManager, coreDataObjectFactory, serverFeatureSet, deviceInfoProvider)
        {
            _appSpecificStrings = appSpecificStrings;
            _backend = backend;
        }

        /// <summary>
        /// Activates the contact persons of the given company through the backend. The cancellation
        /// token is passed on so the backend call can observe it.
        /// </summary>
        protected override async Task ExecuteContactPersonBackendCallAsync(LorleRix.DomainEntity.GUID companyGuid, CancellationToken cancellationToken)
        {
            await _backend.ActivateContactPersons(companyGuid, cancellationToken);
        }
    }
}
