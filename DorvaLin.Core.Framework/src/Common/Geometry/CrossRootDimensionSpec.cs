/*
 * Adds a ratio to a dimension spec for a layout root, with value equality covering both the base
 * fields and the ratio.
 */
using System;

namespace DorvaLin.Core.Framework.Common.Geometry
{
   public class CrossRootDimensionSpec : CrossDimensionSpec, IEquatable<CrossRootDimensionSpec>
   {
      public double Ratio { get; }

      protected CrossRootDimensionSpec(bool unspecified, bool isAtMost, double dimension, double ratio) : base(unspecified, isAtMost, dimension)
      {
         Ratio = ratio;
      }

      /// <summary>
      /// This always builds a specified, exact (not at-most) spec from the container's dimension.
      /// </summary>
      public static CrossRootDimensionSpec CreateRootRatio(double ratio, double inContainerDimension)
      {
         return new CrossRootDimensionSpec(false, false, inContainerDimension, ratio);
      }

      public bool Equals(CrossRootDimensionSpec other)
      {
         if (ReferenceEquals(null, other))
         {
            return false;
         }

         if (ReferenceEquals(this, other))
         {
            return true;
         }

         // Base equality compares the shared fields, then the ratios are compared.
         return base.Equals(other) && Ratio.Equals(other.Ratio);
      }

      public override bool Equals(object obj)
      {
         if (ReferenceEquals(null, obj))
         {
            return false;
         }

         if (ReferenceEquals(this, obj))
         {
            return true;
         }

         // Runtime types must match exactly, so a subclass instance never equals an instance of
         // this type.
         if (obj.GetType() != GetType())
         {
            return false;
         }

         return Equals((CrossRootDimensionSpec) obj);
      }

      public override int GetHashCode()
      {
         unchecked
         {
            // Multiplying the base hash by 397 before the XOR keeps the two parts from cancelling
            // when they are equal.
            return (base.GetHashCode() * 397) ^ Ratio.GetHashCode();
         }
      }
   }
}
