/*
 * Sets the default values for a new address object in a fixed two-step order. Subclasses supply
 * the address-type fields. The shared step then fills both country fields from the session's
 * default country code, and uses DefaultCountryValue when that setting is null.
 */
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent
{
    public abstract class AddressObjectInitializer : ObjectTypeInitializerBase
    {
        protected const string DefaultCountryValue = "DE";

        /// <summary>
        /// Protected so that subclass overrides can read session settings too.
        /// </summary>
        protected readonly ISession Session;

        protected AddressObjectInitializer(ISession session)
        {
            Session = session;
        }

        /// <summary>
        /// Sealed so that subclasses cannot change the order: type fields are always set before
        /// data fields.
        /// </summary>
        protected sealed override void SetDefaultValuesFor(ICoreDataObject coreDataObject, ICoreDataObject parentDataObject)
        {
            SetDefaultValuesForAddressTypeFields(coreDataObject, parentDataObject);
            SetDefaultValuesForAddressDataFields(coreDataObject, parentDataObject);
        }

        protected abstract void SetDefaultValuesForAddressTypeFields(ICoreDataObject coreDataObject, ICoreDataObject parentDataObject);

        protected virtual void SetDefaultValuesForAddressDataFields(ICoreDataObject coreDataObject, ICoreDataObject parentDataObject)
        {
            var country = Session.Settings.General.DefaultAddressCountryCode ?? DefaultCountryValue;

            this.CheckRightAndSetValue(coreDataObject, (FieldName)"COUNTRY1", country);
            this.CheckRightAndSetValue(coreDataObject, (FieldName)"COUNTRY2", country);
        }
    }
}
