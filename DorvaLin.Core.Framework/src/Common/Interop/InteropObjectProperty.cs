/*
 * Pairs an exposed name with the PropertyInfo that InteropObject reads. The internal constructor
 * keeps direct subclasses inside this assembly.
 */
using System.Reflection;

namespace DorvaLin.Core.Framework.Common.Interop
{
   public abstract class InteropObjectProperty : InteropObjectMember
   {
      internal PropertyInfo Info { get; }

      internal InteropObjectProperty(InteropObjectPropertyAttribute propertyAttribute, PropertyInfo propertyInfo) : base(propertyAttribute)
      {
         Info = propertyInfo;
      }
   }
}
