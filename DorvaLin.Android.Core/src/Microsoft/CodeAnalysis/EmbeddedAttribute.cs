using System;

namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// A local copy of the EmbeddedAttribute type that the compiler recognizes.
    /// </summary>
    internal sealed class EmbeddedAttribute : System.Attribute
    {
    }
}
