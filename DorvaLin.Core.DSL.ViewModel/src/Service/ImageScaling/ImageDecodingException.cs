/*
 * Exception type carrying a message and the exception that caused it; it adds no members.
 */
using System;

namespace DorvaLin.Core.DSL.ViewModel.Service.ImageScaling
{
    public class ImageDecodingException : Exception
    {
        public ImageDecodingException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
