/*
 * Holds nullable flags as a byte array. The single-byte constructor wraps its byte in a
 * one-element array, and the array constructor stores the given array itself. The attribute is
 * internal, allowed once per target on the listed targets, and not inherited.
 */
using System;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// A local copy of the NullableAttribute type that the compiler recognizes.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Class | AttributeTargets.Event | AttributeTargets.Field |
        AttributeTargets.GenericParameter | AttributeTargets.Parameter | 
        AttributeTargets.Property | AttributeTargets.ReturnValue,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed partial class NullableAttribute : System.Attribute
    {
        public readonly byte[] NullableFlags;

        public NullableAttribute(byte b)
        {
            NullableFlags = new[] { b };
        }

        public NullableAttribute(byte[] b)
        {
            NullableFlags = b;
        }
    }
}
