/*
 * Registers the handler for the activate-contact command and fills in the activation side of the
 * shared activate/deactivate base: titles and messages for a company with contact persons, without
 * them, and without them while offline, the value written to the deactivated field, and the
 * backend call that activates a company's contact persons.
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
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Address.Activation
{
    [HandlerForCommandAttribute("smartdesign.address.activate_contact")]
    public class ActivateContactCommandHandler :
        ActivateDeactivateContactCommandHandlerBase
    {
        private readonly IAppSpecificStrings _appSpecificStrings;

        private readonly IBackend _backend;

        /// <summary>
        /// This title comes from the shared static strings, while the other titles and messages
        /// come from the injected app-specific strings.
        /// </summary>
        protected override string CompanyActionWithContactPersonsTitle =>
            Strings.AddressDeactivationActivateContactPersonsDialogTitle;

        protected override string CompanyActionWithContactPersonsMessage =>
            _appSpecificStrings.AddressDeactivationActivateCompanyWithContactPersonsMessage;

        protected override string CompanyActionWithoutContactPersonsTitle =>
            _appSpecificStrings.AddressDeactivationActivateCompany;

        protected override string CompanyActionWithoutContactPersonsMessage =>
            _appSpecificStrings.AddressDeactivationActivateCompanyWithoutContactPersonsMessage;

        /// <summary>
        /// The offline case reuses the same title as the online case without contact persons; only
        /// the message differs.
        /// </summary>
        protected override string CompanyActionWithoutContactPersonsOfflineTitle =>
            _appSpecificStrings.AddressDeactivationActivateCompany;

        protected override string CompanyActionWithoutContactPersonsOfflineMessage =>
            _appSpecificStrings.AddressDeactivationActivateCompanyOfflineMessage;

		/// <summary>
		/// False clears the deactivated flag, which is what makes this handler activate rather than
		/// deactivate.
		/// </summary>
		protected override bool DeactivatedFieldNewValue => false;

		public ActivateContactCommandHandler(
            IDataObjectRepository dataObjectRepository,
            IWindowManager windowManager,
            ICoreDataObjectFactory coreDataObjectFactory,
            IServerFeatureSet serverFeatureSet,
            IDeviceInfoProvider deviceInfoProvider,
            IAppSpecificStrings appSpecificStrings,
            IBackend backend
        )
            : base(dataObjectRepository, windowManager, coreDataObjectFactory, serverFeatureSet, deviceInfoProvider)
        {
            _appSpecificStrings = appSpecificStrings;
            _backend = backend;
        }

        protected override async Task ExecuteContactPersonBackendCallAsync(
            GUID companyGuid,
            CancellationToken cancellationToken)
        {
            // Awaited so that a failing or cancelled backend call surfaces to the caller.
            await _backend.ActivateContactPersons(companyGuid, cancellationToken);
        }
    }
}
