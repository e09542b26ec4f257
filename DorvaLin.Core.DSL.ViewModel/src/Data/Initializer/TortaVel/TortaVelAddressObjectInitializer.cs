/*
 * Base for the TortaVel address initializers. It runs the inherited address-data defaults and then
 * sets STANDARDADDRESS to the COMPANY_ADDRESS value. The company and individual contact
 * initializers derive from it and add their own organisation flag.
 */
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.TortaVel
{
	/// <summary>
	/// Basisklasse für alle Initialisierer von Adressobjekten.
	/// </summary>
	public abstract class TortaVelAddressObjectInitializer : AddressObjectInitializer
	{
		/// <summary>
		/// Value written into STANDARDADDRESS for every address object that this class initializes.
		/// </summary>
		private const int COMPANY_ADDRESS = 0;

		protected TortaVelAddressObjectInitializer(ISession session) : base(session)
		{
		}

		protected override void SetDefaultValuesForAddressDataFields(ICoreDataObject coreDataObject,
			ICoreDataObject parentDataObject)
		{
			// The base defaults run first, so the STANDARDADDRESS value set below replaces any
			// value they wrote.
			base.SetDefaultValuesForAddressDataFields(coreDataObject, parentDataObject);

			coreDataObject[(FieldName)"STANDARDADDRESS"].SetValue(COMPANY_ADDRESS);
		}
	}
}
