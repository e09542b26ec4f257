/*
 * Reports that a requested resource is unchanged, using a default message unless a message and
 * inner exception are supplied.
 */
namespace LorleRix.Backend.Interface.Http.Exception
{
	public class NotModifiedException : BackendException
	{
		public NotModifiedException() : this("The requested resource is not modified", null)
		{ }

		public NotModifiedException(string message, System.Exception innerException)
			: base(message, innerException)
		{ }
	}
}
