/*
 * Backend exception for unsupported actions, with a default message or one supplied by the caller.
 */
using LorleRix.Backend;

namespace DorvaLin.Core.Storage.Common.Backend.Exceptions
{
	public class OfflineNotSupportedException : BackendException
	{
		public OfflineNotSupportedException() : this("This action is not supported during offline usage") { }

		public OfflineNotSupportedException(string message) : base(message) { }
	}
}
