using System;

namespace DorvaLin.Core.Storage.Common.Backend.Exceptions
{
	/// <summary>
	/// Exception to be thrown when an answer for our dialog is not defined by the end user.
	/// Please note that this is not the negative answer 
	/// </summary>
	public sealed class AnswerNotDefinedException : LorleRix.Backend.BackendException
	{
		/// <summary>
		/// Carries an empty message, so callers must tell it apart by type.
		/// </summary>
		public AnswerNotDefinedException() : base(string.Empty) { }
	}
}
