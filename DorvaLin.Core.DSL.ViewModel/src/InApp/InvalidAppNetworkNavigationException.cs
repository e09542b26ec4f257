/*
 * Signals that creating an app-network navigation failed; both constructors use the same fixed
 * message.
 */
using System;

namespace DorvaLin.Core.DSL.ViewModel.InApp
{
	public class InvalidAppNetworkNavigationException : Exception
	{
		private const string MESSAGE = "Failed creating a navigation for the in-app.";

		/// <summary>
		/// Neither constructor sets this; callers assign it themselves.
		/// </summary>
		public string DisplayMessage { get; set; }

		// Constructors
		public InvalidAppNetworkNavigationException() : base(MESSAGE)
		{
		}

		public InvalidAppNetworkNavigationException(Exception innerException) : base(MESSAGE, innerException)
		{
		}
	}
}
