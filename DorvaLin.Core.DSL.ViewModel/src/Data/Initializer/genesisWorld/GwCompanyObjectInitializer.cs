/*
 * Sets up a new company. It flags the record as an organisation and a company but not a contact,
 * then adjusts the inherited CB defaults for mail, phone 1 and fax 1.
 */
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.genesisWorld
{
    /// <summary>
    /// Represents a initializer for a data object whose DataDefinition.ObjectType is <see cref="ObjectType.Company"/>.
    /// </summary>
    public sealed class GwCompanyObjectInitializer : GwAddressObjectInitializer
    {
        public GwCompanyObjectInitializer(ISession session) : base(session)
        {
        }

        /// <summary>
        /// Does not call the base, so only these three flags are set for the address type.
        /// </summary>
        protected override void SetDefaultValuesForAddressTypeFields(ICoreDataObject coreDataObject, ICoreDataObject parentDataObject)
        {
            coreDataObject[(FieldName)"ISORGANISATION"].SetValue(true);
            coreDataObject[(FieldName)"GWISCOMPANY"].SetValue(true);
            coreDataObject[(FieldName)"GWISCONTACT"].SetValue(false);
        }

        /// <summary>
        /// Runs after the inherited address defaults and overwrites part of them. For example,
        /// CBPHONE1 is set to 1 by the parent class and then to 10 here, so 10 is the final value.
        /// CBFAX1 ends as 5 the same way.
        /// </summary>
        protected override void SetDefaultValuesForAddressDataFields(ICoreDataObject coreDataObject, ICoreDataObject parentDataObject)
        {
            base.SetDefaultValuesForAddressDataFields(coreDataObject, parentDataObject);
            coreDataObject[(FieldName)"CBMAIL"].SetValue(5);
            coreDataObject[(FieldName)"CBPHONE1"].SetValue(10);
            coreDataObject[(FieldName)"CBFAX1"].SetValue(5);
        }
    }
}
