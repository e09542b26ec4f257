/*
 * Signals an invalid context item with a message only.
 */
using System;

namespace DorvaLin.Core.Framework.Context
{
   public class InvalidContextItemException : Exception
   {
      public InvalidContextItemException(string message) : base(message)
      {
      }
   }
}
