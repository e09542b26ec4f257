/*
 * Abstract attribute base storing the name under which InteropObject exposes the marked member.
 */
using System;

namespace DorvaLin.Core.Framework.Common.Interop
{
   public abstract class InteropObjectMemberAttribute : Attribute
   {
      public string MemberName { get; }

      protected InteropObjectMemberAttribute(string memberName)
      {
         MemberName = memberName;
      }
   }
}
