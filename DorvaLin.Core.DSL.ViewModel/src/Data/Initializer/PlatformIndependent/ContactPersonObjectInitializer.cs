/*
 * Sets defaults for a new contact person in a fixed order: address-type fields first, then the
 * country field, then values copied from the owning company. Callers must assign Company before
 * initialization runs, because the last step reads its GGUID and its field values. Subclasses
 * choose, through SynchronizedFieldName, which field flags the synchronization.
 */
using System.Linq;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent
{
    public abstract class ContactPersonObjectInitializer : ObjectTypeInitializerBase
    {
        protected const string DefaultCountryValue = "DE";

        private readonly ISession _session;

        public ICoreDataObject Company { get; set; }

        protected ContactPersonObjectInitializer(ISession session)
        {
            _session = session;
        }

        protected sealed override void SetDefaultValuesFor(ICoreDataObject coreDataObject, ICoreDataObject parentDataObject)
        {
            SetDefaultValuesForAddressTypeFields(coreDataObject);
            SetDefaultValuesForAddressDataFields(coreDataObject);
            // Runs last, so any synchronized field that the earlier steps also set ends up with
            // the company's value.
            SynchronizeFieldsWithCompany(coreDataObject);
        }

        protected abstract FieldName SynchronizedFieldName { get; }

        private void SynchronizeFieldsWithCompany(ICoreDataObject coreDataObject)
        {
            coreDataObject[(FieldName)"PRIMARYORGANISATION"].SetValue(Company.GGUID.ToString()); // SFM-522

            var synchronized = coreDataObject[SynchronizedFieldName];

            // The flag is set only when the field has a definition marked updateable; otherwise it
            // is left as it is.
            if (synchronized.Definition?.Updateable == true)
            {
                synchronized.SetValue(true);
            }

            // This is a direct cast, so a wrapped object that is not a SavingDataObject throws
            // InvalidCastException here.
            var dataObject = (SavingDataObject)coreDataObject.WrappedDataObject;
            // Every field whose address relation is marked synchronized is copied from the company
            // as a read-only value, whatever value it held before.
            var timeFieldNames = coreDataObject.ObjectTypeDefinition.Fields
                .Where(field => field.Value.AddressFieldRelation?.Synchronized == true).Select(field => field.Key)
                .ToList();

            foreach (var timeFieldName in timeFieldNames)
            {
                var timeFieldValue = Company[timeFieldName].GetValue<object>();
                dataObject.SetReadonlyField(timeFieldName, timeFieldValue);
            }
        }

        protected virtual void SetDefaultValuesForAddressTypeFields(ICoreDataObject coreDataObject)
        {
            // see SFM-675, SFM-971
            coreDataObject[(FieldName)"ISORGANISATION"].SetValue(false); // SFM-523
        }

        protected virtual void SetDefaultValuesForAddressDataFields(ICoreDataObject coreDataObject)
        {
            var country = _session.Settings.General.DefaultAddressCountryCode ?? DefaultCountryValue;

            this.CheckRightAndSetValue(coreDataObject, (FieldName)"COUNTRY3", country);
        }
    }
}
