/*
 * Abstract attribute limited to properties. InteropObject scans for its derived types to expose
 * properties by name.
 */
using System;

namespace DorvaLin.Core.Framework.Common.Interop
{
   [AttributeUsage(AttributeTargets.Property)]
   public abstract class InteropObjectPropertyAttribute : InteropObjectMemberAttribute
   {
      protected InteropObjectPropertyAttribute(string propertyName) : base(propertyName)
      {
      }
   }
}
