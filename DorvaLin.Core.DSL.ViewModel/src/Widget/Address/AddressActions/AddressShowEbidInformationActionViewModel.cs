using System.Windows.Input;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Custom;
using DorvaLin.Core.Framework.Navigation;
using VelreRa.Util;
using LorleRix.Backend.Session;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Address.AddressActions
{
    /// <summary>
    /// Opens the EBID company information (the "smartdesign.ebid" app) for a company address that
    /// carries an EBID number. EBID is a licensed service: the action is offered only to a user
    /// whose licence holds the EBID_INSIGHTS module and who has the ALLOWINSIGHT privilege.
    /// </summary>
    public sealed class AddressShowEbidInformationActionViewModel : AddressActionViewModel
    {
        private readonly IFormViewModel _ownerForm;
        private readonly ICoreDataObject _coreDataObject;
        private readonly ISession _session;
        private readonly IDefinitionRepository _definitionRepository;

        public override ICrossImage Icon { get; } = CrossImage.FromResource("businesscard_icon_ebid");

        public override bool Visibility => IsLicensed && HasEbidNumber && TryGetEbidApp(out _);

        public override ICommand ExecuteCommand => new SimpleCommand(Execute);

        private bool IsLicensed =>
            _session?.Owner != null &&
            _session.Owner.IsModuleLicensed(LicenseNames.EbidInsights) &&
            _session.Owner.IsPrivilegedOperationAvailable(PrivilegedOperations.AllowEbidInsight);

        private bool HasEbidNumber =>
            _coreDataObject.ObjectTypeDefinition.Fields.ContainsKey(FieldNames.Address.EbidNumber.ToString()) &&
            !string.IsNullOrEmpty(_coreDataObject[FieldNames.Address.EbidNumber].GetValue<string>());

        public AddressShowEbidInformationActionViewModel(IFormViewModel ownerForm, ICoreDataObject coreDataObject,
            ISession session, IBackendSession backendSession, ICustomFormNavigationFactory customFormNavigationFactory,
            INavigationService navigationService, IApplicationStates applicationStates, IFeatureSet featureSet,
            IDateTimeInfoProvider dateTimeInfoProvider, IDefinitionRepository definitionRepository)
        {
            _ownerForm = ownerForm;
            _coreDataObject = coreDataObject;
            _session = session;
            _definitionRepository = definitionRepository;
        }

        private bool TryGetEbidApp(out InAppDefinition ebidApp)
        {
            ebidApp = null;
            return _definitionRepository.InApps.TryGetInApp(DefaultDefinitionIds.Apps.Ebid, out ebidApp) &&
                   ebidApp.InitialIntent != null;
        }

        /// <summary>
        /// The licence is checked again at the tap; the EBID app's initial intent is opened from the
        /// owner form with this address as its record.
        /// </summary>
        private void Execute()
        {
            if (!IsLicensed || !HasEbidNumber || _ownerForm == null || !TryGetEbidApp(out var ebidApp))
            {
                return;
            }

            var context = new DataObjectWithCustomMassDataContextItem(new[] { _coreDataObject }, _coreDataObject);
            _ownerForm.Navigate(ebidApp.InitialIntent, context);
        }

        public override void OnShownAgain()
        {
            OnPropertyChanged(nameof(Visibility));
        }
    }
}
