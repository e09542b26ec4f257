/*
 * Sets up a new contact person for the platform. It names the field that keeps the person
 * synchronized with the company, marks the record as a contact rather than a company, and sets its
 * own CB field values.
 */
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.genesisWorld
{
    /// <summary>
    /// Represents a initializer for a data object whose DataDefinition.ObjectType is <see cref="ObjectType.ContactPerson"/>.
    /// </summary>
    public sealed class GwContactPersonObjectInitializer : ContactPersonObjectInitializer
    {
        public GwContactPersonObjectInitializer(ISession session) : base(session)
        {
        }
        /// <summary>
        /// GWKEEPCONTACTSYNCHRON is the field name the base class uses wherever it reads or writes
        /// the synchronization flag.
        /// </summary>
        protected override FieldName SynchronizedFieldName => (FieldName)"GWKEEPCONTACTSYNCHRON";

        /// <summary>
        /// Unlike the company variant, this overload takes no parent object, and it calls the base
        /// before setting the two flags.
        /// </summary>
        protected override void SetDefaultValuesForAddressTypeFields(ICoreDataObject coreDataObject)
        {
            base.SetDefaultValuesForAddressTypeFields(coreDataObject);
            coreDataObject[(FieldName)"GWISCOMPANY"].SetValue(false);
            coreDataObject[(FieldName)"GWISCONTACT"].SetValue(true);
        }

        /// <summary>
        /// The base defaults run first, so these five values are the final ones for the phone, fax
        /// and address CB fields.
        /// </summary>
        protected override void SetDefaultValuesForAddressDataFields(ICoreDataObject coreDataObject)
        {
            base.SetDefaultValuesForAddressDataFields(coreDataObject);
            coreDataObject[(FieldName)"CBPHONE1"].SetValue(4);
            coreDataObject[(FieldName)"CBPHONE2"].SetValue(2);
            coreDataObject[(FieldName)"CBPHONE3"].SetValue(10);
            coreDataObject[(FieldName)"CBFAX1"].SetValue(5);
            coreDataObject[(FieldName)"CBADDRESS"].SetValue(0);
        }
    }
}
