/*
 * Contact person initializer that reuses ContactPersonObjectInitializer and only changes the name
 * of the field used for field synchronisation.
 */
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.TortaVel
{
	/// <summary>
	/// Klasse zur Initialisierung neuer TortaVel-Ansprechpartner.
	/// </summary>
	public sealed class TortaVelContactPersonObjectInitializer : ContactPersonObjectInitializer
	{
		/// <summary>
		/// Replaces the base class's synchronisation field name with this literal, kept exactly as
		/// written.
		/// </summary>
		protected override LorleRix.DomainEntity.FieldName SynchronizedFieldName => "KEEPFIELDSSYCHRONIZED";

		public TortaVelContactPersonObjectInitializer(ISession session) : base(session)
		{
		}
	}
}
