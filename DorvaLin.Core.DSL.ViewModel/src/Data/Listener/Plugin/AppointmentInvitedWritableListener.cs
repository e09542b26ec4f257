/*
 * Makes appointments read-only for a user whose direct permissions mark them as invited.
 */
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
	[CoreDataObjectListener("APPOINTMENT")]
	public class AppointmentInvitedWritableListener : CoreDataObjectListenerBase
	{
		public override bool OnWritableQueried(ICoreDataObject coreDataObject)
		{
			return !coreDataObject.Permissions.Direct.IsCurrentUserInvited;
		}
	}
}
