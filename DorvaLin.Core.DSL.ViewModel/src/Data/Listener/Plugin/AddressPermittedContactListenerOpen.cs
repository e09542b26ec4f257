/*
 * Listens to ADDRESS data objects on the Open backend, and when the mobile field changes to a
 * non-empty value, it adds the SMS mobile contact type as a permitted contact method.
 */
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Layout;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("ADDRESS", Backend = LorleRix.Backend.Server.XrmBackend.Open)]
    public class AddressPermittedContactListenerOpen : AddressPermittedContactListenerBase
    {
        public AddressPermittedContactListenerOpen(IWindowManager windowManager, IFeatureSet featureSet) : base(windowManager, featureSet)
        {
        }

        protected override void OnMobileFieldChanged(object sender, ValueChangedEventArgs eventargs)
        {
            // If the field was cleared, this override adds nothing and does not call the base
            // handler.
            if (FieldHasValue(sender))
            {
                AddTypeAsPermittedContactMethod(new string[] { PossiblePermittedContacts[SMS_MOBILE] });
            }
        }
    }
}
