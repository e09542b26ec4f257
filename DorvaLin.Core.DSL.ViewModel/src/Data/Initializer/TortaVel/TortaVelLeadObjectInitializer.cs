/*
 * Initializes leads. It assigns the session owner's Oid as both the owner and the acquiring user,
 * then delegates to the base defaults.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.TortaVel
{
	/// <summary>
	/// Klasse zur Initialisierung von Lead-Objekten.
	/// </summary>
	public class TortaVelLeadObjectInitializer : ObjectTypeInitializerBase
	{
		private readonly ISession _session;

		public TortaVelLeadObjectInitializer(ISession session)
		{
			_session = session;
		}

		protected override Task SetDefaultValuesAsync(ICoreDataObject coreDataObject, IAncestorCoreDataObjectCollection ancestorCoreDataObjectCollection)
		{
			CheckRightAndSetUserValue(coreDataObject, FieldNames.Lead.Owner, _session.Owner.Oid);
			CheckRightAndSetUserValue(coreDataObject, FieldNames.Lead.AcquireUser, _session.Owner.Oid);
			// The base defaults run after the two user fields are set, so they can overwrite them.
			// The base task is returned directly instead of being awaited.
			return base.SetDefaultValuesAsync(coreDataObject, ancestorCoreDataObjectCollection);
		}
	}
}
