/*
 * Backend exception with a fixed message that teams meetings cannot be saved offline.
 */
using LorleRix.Backend;

namespace DorvaLin.Core.Storage.Common.Backend.Exceptions
{
	public class SavingTeamsAppointmentNotPossibleException : BackendException
	{
		public SavingTeamsAppointmentNotPossibleException() : base("Saving teams meetings is not supported during offline usage.") { }
	}
}
