/*
 * Abstract attribute limited to methods. InteropObject scans for its derived types to expose
 * methods by name.
 */
using System;

namespace DorvaLin.Core.Framework.Common.Interop
{
   [AttributeUsage(AttributeTargets.Method)]
   public abstract class InteropObjectMethodAttribute : InteropObjectMemberAttribute
   {
      protected InteropObjectMethodAttribute(string methodName) : base(methodName)
      {
      }
   }
}
