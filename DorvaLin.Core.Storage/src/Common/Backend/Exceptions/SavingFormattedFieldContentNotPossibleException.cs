/*
 * Backend exception with a fixed message that formatted field contents cannot be saved offline.
 */
using LorleRix.Backend;

namespace DorvaLin.Core.Storage.Common.Backend.Exceptions
{
	public class SavingFormattedFieldContentNotPossibleException : BackendException
	{
		public SavingFormattedFieldContentNotPossibleException() : base("Saving formatted field contents is not supported during offline usage.") { }
	}
}
