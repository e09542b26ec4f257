/*
 * Sets defaults for a new individual contact by overriding the two address hooks of
 * GwAddressObjectInitializer. It writes fixed address-type flags, which mark the record as not an
 * organisation. It then runs the inherited address-data defaults, sets the three phone selectors,
 * and sets the country from the session settings.
 */
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.genesisWorld
{
    public sealed class GwIndividualContactObjectInitializer : GwAddressObjectInitializer
    {
        public GwIndividualContactObjectInitializer(ISession session)
            : base(session)
        {
        }

        /// <summary>
        /// These flags are written straight with SetValue, so unlike COUNTRY3 they skip the
        /// CheckRight helper.
        /// </summary>
        protected override void SetDefaultValuesForAddressTypeFields(
            ICoreDataObject coreDataObject, ICoreDataObject parentDataObject)
        {
            coreDataObject[(FieldName)"ISORGANISATION"].SetValue(false);
            coreDataObject[(FieldName)"GWISCOMPANY"].SetValue(true);
            coreDataObject[(FieldName)"GWISCONTACT"].SetValue(true);
        }

        protected override void SetDefaultValuesForAddressDataFields(
            ICoreDataObject coreDataObject, ICoreDataObject parentDataObject)
        {
            // The base defaults run first, so the direct SetValue calls below replace anything the
            // base wrote to the same phone fields.
            base.SetDefaultValuesForAddressDataFields(coreDataObject, parentDataObject);

            coreDataObject[(FieldName)"CBPHONE1"].SetValue(4);
            coreDataObject[(FieldName)"CBPHONE2"].SetValue(2);
            coreDataObject[(FieldName)"CBPHONE3"].SetValue(7);

            // The `??` falls back to the inherited DefaultCountryValue only when the setting is
            // null; an empty string is passed through unchanged.
            var defaultCountry = Session.Settings.General.DefaultAddressCountryCode
                                 ?? DefaultCountryValue;

            CheckRightAndSetValue(coreDataObject, (FieldName)"COUNTRY3", defaultCountry);
        }
    }
}
