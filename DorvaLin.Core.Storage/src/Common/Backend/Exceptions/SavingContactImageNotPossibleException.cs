/*
 * Backend exception with a fixed message that contact images cannot be saved offline.
 */
using LorleRix.Backend;

namespace DorvaLin.Core.Storage.Common.Backend.Exceptions
{
	public class SavingContactImageNotPossibleException : BackendException
	{
		public SavingContactImageNotPossibleException() : base("Saving contact images is not supported during offline usage.") { }
	}
}
