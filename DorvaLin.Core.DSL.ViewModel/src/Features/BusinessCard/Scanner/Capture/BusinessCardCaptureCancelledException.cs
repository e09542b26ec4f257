/*
 * Exception for a business card capture that was cancelled, with a fixed message.
 */
using System;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Capture
{
    public class BusinessCardCaptureCancelledException : Exception
    {
        public BusinessCardCaptureCancelledException() : base("Business card capture is cancelled.")
        {
        }
    }
}
