/*
 * Defines an exception type with no message or data of its own.
 */
using System;

namespace DorvaLin.Core.Storage.Database.Sync
{
    public class OfflineNotEnabledException : Exception
    {
        public OfflineNotEnabledException()
        {
        }
    }
}
