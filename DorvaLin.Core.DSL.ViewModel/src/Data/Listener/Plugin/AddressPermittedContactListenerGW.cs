/*
 * Updates the permitted contact methods of an ADDRESS object on the Gw backend when its mobile
 * field gets a value. OnMobileFieldChanged overrides the base handler and calls
 * HandlePhoneLabelStatus, which asks PhoneIsAlreadyPermitted whether the PermittedContactMethod
 * suggested value already holds the PHONE entry, then passes either PHONE and SMS_MOBILE or only
 * SMS_MOBILE to AddTypeAsPermittedContactMethod.
 */
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Base.Feature;
using LorleRix.DomainEntity;
using LorleRix.Backend.Interface.Server;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("ADDRESS", Backend = LorleRix.Backend.Server.XrmBackend.Gw)]
    public class AddressPermittedContactListenerGW : AddressPermittedContactListenerBase
    {
        public AddressPermittedContactListenerGW(IWindowManager windowManager, IFeatureSet featureSet) : base(windowManager, featureSet) { }

        protected override void OnMobileFieldChanged(object sender, ValueChangedEventArgs eventargs)
        {
            // When FieldHasValue is false, nothing is added here.
            if (FieldHasValue(sender))
            {
                HandlePhoneLabelStatus();
            }
        }

        private void HandlePhoneLabelStatus()
        {
            // Index 3 is added with index 4 only while index 3 is not yet permitted. Once index 3 is present,
            // only index 4 is added.
            if (!PhoneIsAlreadyPermitted())
            {
                AddTypeAsPermittedContactMethod(new[] { PossiblePermittedContacts[PHONE], PossiblePermittedContacts[SMS_MOBILE] });
            }
            else
            {
                AddTypeAsPermittedContactMethod(new[] { PossiblePermittedContacts[SMS_MOBILE] });
            }
        }

        private bool PhoneIsAlreadyPermitted()
        {
            // A missing field or a null value gives null here, so the method returns false instead
            // of throwing.
            ISuggestedValue permittedContactMethod = Address[FieldNames.Address.PermittedContactMethod]?.GetValue<ISuggestedValue>();
            if (permittedContactMethod?.Values == null)
            {
                return false;
            }
            foreach (var possibleValue in permittedContactMethod.Values)
            {
                // Each entry's database value is read as a string, and the first match ends the
                // scan with true.
                if (possibleValue.GetDatabaseValue<string>().Equals(PossiblePermittedContacts[PHONE]))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
