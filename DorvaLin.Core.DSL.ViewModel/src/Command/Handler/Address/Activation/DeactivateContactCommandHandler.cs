/*
 * Command handler registered for the deactivate-contact command id, derived from
 * ActivateDeactivateContactCommandHandlerBase. It supplies only the deactivation-specific pieces
 * the base class declares: true as the new value of the deactivated field, the dialog titles and
 * messages for a company with contact persons, without them, and without them while offline, and
 * the backend call that deactivates a company's contact persons. Five injected services go
 * straight to the base class; the app-specific strings and the backend are kept here for the
 * overrides.
 */
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using System;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Address.Activation
{
    [HandlerForCommand("smartdesign.address.deactivate_contact")]
    public class DeactivateContactCommandHandler : ActivateDeactivateContactCommandHandlerBase
    {
        private readonly IAppSpecificStrings _appSpecificStrings;
        private readonly IBackend _backend;

        /// <summary>
        /// The value written to the deactivated field; true marks the contact as deactivated.
        /// </summary>
        protected override bool DeactivatedFieldNewValue => true;

        /// <summary>
        /// Only this title comes from the shared Strings resource; the other texts come from the
        /// injected app-specific strings and are read each time the property is evaluated.
        /// </summary>
        protected override string CompanyActionWithContactPersonsTitle => Strings.AddressDeactivationDeactivateContactPersonsDialogTitle;

        protected override string CompanyActionWithContactPersonsMessage => _appSpecificStrings.AddressDeactivationDeactivateCompanyWithContactPersonsMessage;

        protected override string CompanyActionWithoutContactPersonsTitle => _appSpecificStrings.AddressDeactivationDeactivateCompany;

        protected override string CompanyActionWithoutContactPersonsMessage => _appSpecificStrings.AddressDeactivationDeactivateCompanyWithoutContactPersonsMessage;

        /// <summary>
        /// The offline title reuses the same text as the online title for a company without contact
        /// persons; only the message differs.
        /// </summary>
        protected override string CompanyActionWithoutContactPersonsOfflineTitle => _appSpecificStrings.AddressDeactivationDeactivateCompany;

        protected override string CompanyActionWithoutContactPersonsOfflineMessage => _appSpecificStrings.AddressDeactivationDeactivateCompanyOfflineMessage;

        public DeactivateContactCommandHandler(IDataObjectRepository dataObjectRepository,
                                               IWindowManager windowManager,
                                               ICoreDataObjectFactory coreDataObjectFactory,
                                               IServerFeatureSet serverFeatureSet,
                                               IDeviceInfoProvider deviceInfoProvider,
                                               IAppSpecificStrings appSpecificStrings,
                                               IBackend backend)
            : base(dataObjectRepository, windowManager, coreDataObjectFactory, serverFeatureSet, deviceInfoProvider)
        {
            _appSpecificStrings = appSpecificStrings;
            _backend = backend;
        }

        protected override async Task ExecuteContactPersonBackendCallAsync(GUID companyGuid, CancellationToken cancellationToken)
        {
            // Deactivates the contact persons of the company identified by companyGuid through a
            // single backend call, passing the cancellation token through.
            await _backend.DeactivateContactPersons(companyGuid, cancellationToken);
        }
    }
}
