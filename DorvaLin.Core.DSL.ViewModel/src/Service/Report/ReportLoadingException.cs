/*
 * Exception subclass with no members of its own, passing a message and optional inner cause to
 * Exception.
 */
using System;

namespace DorvaLin.Core.DSL.ViewModel.Service.Report
{
	public class ReportLoadingException : Exception
	{
		public ReportLoadingException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// The causing exception is kept as InnerException, so its type and stack trace stay
		/// available.
		/// </summary>
		public ReportLoadingException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
