/*
 * Exception for a failed business card recognition that carries a separate text for display next
 * to its ordinary Message, which is a fixed text unless the two-string constructor supplies one.
 */
using System;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Recognize
{
	public class BusinessCardRecognitionFailedException : Exception
	{
		private const string MESSAGE = "Failed recognizing the business card image.";

		/// <summary>
		/// Kept apart from Message so a caller can show this text while Message and any inner
		/// exception hold the technical detail.
		/// </summary>
		public string ErrorMessageToDisplay { get; }

		public BusinessCardRecognitionFailedException(string errorMessageToDisplay)
			: base(MESSAGE)
		{
			ErrorMessageToDisplay = errorMessageToDisplay;
		}

		public BusinessCardRecognitionFailedException(string errorMessageToDisplay, string message)
			: base(message)
		{
			ErrorMessageToDisplay = errorMessageToDisplay;
		}

		public BusinessCardRecognitionFailedException(string errorMessageToDisplay, Exception innerException)
			: base(MESSAGE, innerException)
		{
			ErrorMessageToDisplay = errorMessageToDisplay;
		}
	}
}
