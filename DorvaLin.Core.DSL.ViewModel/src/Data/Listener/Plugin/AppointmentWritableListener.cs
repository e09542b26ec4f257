/*
 * Makes an Open-backend APPOINTMENT writable only when its recurrence period schema holds no
 * value. Any value, zero included, makes the record read-only.
 */
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.Backend.Interface.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
	/// <summary>
	/// VAL-4201 - Terminliste XAL 5.4.12: Berechtigung für Termin entfernen, wenn Termin wiederholend
	/// </summary>
	[CoreDataObjectListener("APPOINTMENT", Backend = LorleRix.Backend.Server.XrmBackend.Open)]
	public class AppointmentWritableListener : CoreDataObjectListenerBase
	{
		public override bool OnWritableQueried(ICoreDataObject coreDataObject)
		{
			return !coreDataObject[FieldNames.Recurrence.PeriodSchema].GetValue<int?>().HasValue;
		}
	}
}
