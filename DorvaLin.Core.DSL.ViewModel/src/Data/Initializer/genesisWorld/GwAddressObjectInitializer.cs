/*
 * Serves as the shared base for platform address initializers. After the inherited address-data
 * defaults, it sets the web, phone 1–3 and fax 1 CB fields to 1 and the address CB field to 0.
 */
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.genesisWorld
{
    /// <summary>
    /// Serves as "abstract" common base class for platform dependend address data object initializers
    /// </summary>
    public abstract class GwAddressObjectInitializer : AddressObjectInitializer
    {
        protected GwAddressObjectInitializer(ISession session) : base(session)
        {
        }

        /// <summary>
        /// The base call comes first, so these values replace any base values for the same fields.
        /// Subclasses call this method and then overwrite individual fields in turn.
        /// </summary>
        protected override void SetDefaultValuesForAddressDataFields(ICoreDataObject coreDataObject, ICoreDataObject parentDataObject)
        {
            base.SetDefaultValuesForAddressDataFields(coreDataObject, parentDataObject);
            coreDataObject[(FieldName)"CBWEB"].SetValue(1);
            coreDataObject[(FieldName)"CBPHONE1"].SetValue(1);
            coreDataObject[(FieldName)"CBPHONE2"].SetValue(1);
            coreDataObject[(FieldName)"CBPHONE3"].SetValue(1);
            coreDataObject[(FieldName)"CBADDRESS"].SetValue(0);
            coreDataObject[(FieldName)"CBFAX1"].SetValue(1);
        }
    }
}
