/*
 * Exception type with only a parameterless constructor, so it carries no message.
 */
using System;

namespace DorvaLin.Core.Storage.Common.Sync
{
  public class OfflineNotEnabledException : Exception
  {
    public OfflineNotEnabledException()
    {
    }
  }
}
