/*
 * Initializes new TortaVel companies. It inherits the address defaults and the STANDARDADDRESS
 * value from TortaVelAddressObjectInitializer and marks the object as an organisation.
 */
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.TortaVel
{
	/// <summary>
	/// Klasse zur Initialisierung neuer TortaVel-Firmen.
	/// </summary>
	public sealed class TortaVelCompanyObjectInitializer : TortaVelAddressObjectInitializer
	{
		public TortaVelCompanyObjectInitializer(ISession session) : base(session)
		{
		}

		protected override void SetDefaultValuesForAddressTypeFields(ICoreDataObject coreDataObject,
			ICoreDataObject parentDataObject)
		{
			// Overrides the address-type hook without calling base, so ISORGANISATION = true is
			// the only value this hook sets.
			coreDataObject[(FieldName)"ISORGANISATION"].SetValue(true);
		}
	}
}
