/*
 * Exception for a failed access to in-app settings; the underlying error is kept as its inner
 * exception.
 */
using System;

namespace DorvaLin.Core.Framework.InApp.Settings
{
    public class InAppSettingsAccessException
        : Exception
    {
        public InAppSettingsAccessException(Exception innerException)
            : base("Failed to access in-app settings.", innerException)
        {
        }
    }
}
