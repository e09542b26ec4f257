/*
 * Initializes new private-person contacts. On top of the shared address defaults, including
 * STANDARDADDRESS, it marks the object as not an organisation and sets COUNTRY3.
 */
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.TortaVel
{
	/// <summary>
	/// Klasse zur Initialisierung neuer TortaVel-Privatpersonen
	/// </summary>
	public sealed class TortaVelIndividualContactObjectInitializer : TortaVelAddressObjectInitializer
	{
		public TortaVelIndividualContactObjectInitializer(ISession session) : base(session)
		{
		}

		protected override void SetDefaultValuesForAddressTypeFields(ICoreDataObject coreDataObject,
			ICoreDataObject parentDataObject)
		{
			// Overrides the address-type hook without calling base, so only ISORGANISATION = false
			// is set here.
			coreDataObject[(FieldName)"ISORGANISATION"].SetValue(false);
		}

		protected override void SetDefaultValuesForAddressDataFields(ICoreDataObject coreDataObject,
			ICoreDataObject parentDataObject)
		{
			base.SetDefaultValuesForAddressDataFields(coreDataObject, parentDataObject);

			// The session's default country code is used when it is set. Only null falls back to
			// DefaultCountryValue; an empty string is kept as it is.
			var defaultCountryCode = Session.Settings.General.DefaultAddressCountryCode ?? DefaultCountryValue;
			this.CheckRightAndSetValue(coreDataObject, (FieldName)"COUNTRY3", defaultCountryCode);
		}
	}
}
