/*
 * Exception type for application initialization failures, constructible empty or wrapping a cause.
 */
using System;

namespace DorvaLin.Core.DSL.ViewModel.Initialization
{
	public class ApplicationInitializationException : Exception
	{
		public ApplicationInitializationException()
		{
		}

		/// <summary>
		/// Forwards both arguments to Exception, so the cause becomes InnerException.
		/// </summary>
		public ApplicationInitializationException(string message, Exception exception) : base(message, exception)
		{
		}

	}
}
