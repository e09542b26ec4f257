/*
 * Backend exception with a fixed message that SmartTags cannot be saved offline.
 */
using LorleRix.Backend;

namespace DorvaLin.Core.Storage.Common.Backend.Exceptions
{
	public class SavingSmartTagsNotPossibleException : BackendException
	{
		public SavingSmartTagsNotPossibleException() : base("Saving SmartTags is not supported during offline usage.") { }
	}
}
