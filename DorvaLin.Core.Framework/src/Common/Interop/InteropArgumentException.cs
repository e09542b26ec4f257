/*
 * Message-only exception that InteropObject throws when an interop call's argument count does not
 * fit.
 */
using System;
namespace DorvaLin.Core.Framework.Common.Interop
{
   public class InteropArgumentException : Exception
   {
      public InteropArgumentException(string message) : base(message)
      {
      }
   }
}
