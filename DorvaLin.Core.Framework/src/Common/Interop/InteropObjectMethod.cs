/*
 * Pairs an exposed name with the MethodInfo that InteropObject invokes. The internal constructor
 * keeps direct subclasses inside this assembly.
 */
using System.Reflection;

namespace DorvaLin.Core.Framework.Common.Interop
{
   public abstract class InteropObjectMethod : InteropObjectMember
   {
      internal MethodInfo Info { get; }

      internal InteropObjectMethod(InteropObjectMethodAttribute methodAttribute, MethodInfo info) : base(methodAttribute)
      {
         Info = info;
      }
   }
}
