/*
 * Phone call initializer that applies the base defaults and then sets TortaVel values for status,
 * direction, urgency, duration and calling user, each through CheckRightAndSetValue. The session
 * is kept only to read the owner's display name.
 */
using DorvaLin.Core.Base.Session;
using VelreRa.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting.Duration;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent;
using LorleRix.DomainEntity;
using System;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.TortaVel
{
	/// <summary>
	/// Klasse zur Initialisierung neuer TortaVel-Telefonie-Objekte.
	/// </summary>
	public sealed class TortaVelPhonecallObjectInitializer : PhonecallObjectInitializer
	{
		#region Constants

		/// <summary>
		/// Plain strings written to the STATUS and DIRECTION fields.
		/// </summary>
		private const string TORTAVEL_DEFAULT_STATUS_VALUE = "open";
		private const string TORTAVEL_DEFAULT_DIRECTION_VALUE = "go_out";

		#endregion Constants

		private readonly ISession _session;

		public TortaVelPhonecallObjectInitializer(IDateTimeInfoProvider dateTimeInfoProvider, ISession session,
			IDurationConverter durationConverter)
			: base(dateTimeInfoProvider, durationConverter)
		{
			_session = session;
		}

		protected override void SetDefaultValuesFor(ICoreDataObject coreDataObject, ICoreDataObject parentDataObject)
		{
			// Base defaults run first; these TortaVel values then replace them where writable.
			base.SetDefaultValuesFor(coreDataObject, parentDataObject);

			this.CheckRightAndSetValue(coreDataObject, (FieldName)"STATUS", TORTAVEL_DEFAULT_STATUS_VALUE);
			this.CheckRightAndSetValue(coreDataObject, (FieldName)"DIRECTION", TORTAVEL_DEFAULT_DIRECTION_VALUE);
			// Urgency is written as the integer 1.
			this.CheckRightAndSetValue(coreDataObject, (FieldName)"URGENCY", 1);
			// Duration is passed as a decimal zero rather than the integer 0, so the value has the
			// decimal type.
			this.CheckRightAndSetValue(coreDataObject, (FieldName)"DURATION", Convert.ToDecimal(0));
			// The owner's display name, not an id, is stored as the phone call user.
			this.CheckRightAndSetValue(coreDataObject, (FieldName)"PHONECALLUSER", _session.Owner.DisplayName);
		}
	}
}
