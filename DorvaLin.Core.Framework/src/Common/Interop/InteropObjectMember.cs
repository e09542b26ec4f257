/*
 * Base for exposed members. Its Name comes from the attribute's MemberName and is the key used in
 * InteropObject's lookups.
 */
namespace DorvaLin.Core.Framework.Common.Interop
{
   public abstract class InteropObjectMember
   {
      public string Name { get; }

      protected InteropObjectMember(InteropObjectMemberAttribute memberAttribute)
      {
         Name = memberAttribute.MemberName;
      }
   }
}
