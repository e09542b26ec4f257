/*
 * Backend exception whose fixed message says dependent data objects cannot be saved offline.
 */
using LorleRix.Backend;

namespace DorvaLin.Core.Storage.Common.Backend.Exceptions
{
	public class DependentEditNotPossibleException : BackendException
	{
		public DependentEditNotPossibleException() : base("Dependent data objects cannot be saved offline.") { }
	}
}
