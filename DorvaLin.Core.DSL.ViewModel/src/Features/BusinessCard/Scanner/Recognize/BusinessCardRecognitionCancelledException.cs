/*
 * Exception with a fixed message, thrown when the user cancels a running business card
 * recognition.
 */
using System;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Recognize
{
	public class BusinessCardRecognitionCancelledException : Exception
	{
		public BusinessCardRecognitionCancelledException()
			: base("Business card recognition process is cancelled.")
		{
		}
	}
}
