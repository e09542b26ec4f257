/*
 * Deactivation variant of the shared base handler, bound to the command id in its attribute. It
 * writes true into Deactivated and takes its dialog texts from shared and app-specific string
 * resources. For companies, contact persons are deactivated through a backend call with the
 * company's GGUID.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Address
{
    [HandlerForCommand("smartdesign.address.deactivate_contact")]
    public class DeactivateContactCommandHandler : ActivateDeactivateContactCommandHandlerBase
    {
        private readonly IAppSpecificStrings _appSpecificStrings;
        private readonly IBackend _backend;

        public DeactivateContactCommandHandler(IDataObjectRepository dataObjectRepository, IWindowManager windowManager, ICoreDataObjectFactory coreDataObjectFactory, IServerFeatureSet serverFeatureSet, IDeviceInfoProvider deviceInfoProvider, IAppSpecificStrings appSpecificStrings, IBackend backend) : base(dataObjectRepository, windowManager, coreDataObjectFactory, serverFeatureSet, deviceInfoProvider)
        {
            _appSpecificStrings = appSpecificStrings;
            _backend = backend;
        }

        /// <summary>
        /// Reached only after the user answered Yes while the server feature is available and the
        /// device is online; exceptions propagate to the base class, which logs them.
        /// </summary>
        protected override async Task ExecuteContactPersonBackendCallAsync(GUID companyGuid, System.Threading.CancellationToken cancellationToken)
        {
            await _backend.DeactivateContactPersons(companyGuid, cancellationToken);
        }

        /// <summary>
        /// True makes CanExecute reject addresses that are already deactivated.
        /// </summary>
        protected override bool DeactivatedFieldNewValue => true;

        protected override string CompanyActionWithContactPersonsTitle => Strings.AddressDeactivationDeactivateContactPersonsDialogTitle;

        protected override string CompanyActionWithContactPersonsMessage => _appSpecificStrings.AddressDeactivationDeactivateCompanyWithContactPersonsMessage;

        /// <summary>
        /// The same company caption titles both the feature-missing and the offline warning and
        /// labels their confirming buttons.
        /// </summary>
        protected override string CompanyActionWithoutContactPersonsTitle => _appSpecificStrings.AddressDeactivationDeactivateCompany;

        protected override string CompanyActionWithoutContactPersonsMessage => _appSpecificStrings.AddressDeactivationDeactivateCompanyWithoutContactPersonsMessage;

        protected override string CompanyActionWithoutContactPersonsOfflineTitle => _appSpecificStrings.AddressDeactivationDeactivateCompany;

        protected override string CompanyActionWithoutContactPersonsOfflineMessage => _appSpecificStrings.AddressDeactivationDeactivateCompanyOfflineMessage;
    }
}
