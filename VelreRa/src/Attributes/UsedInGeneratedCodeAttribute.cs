using System;

namespace VelreRa.Attributes
{
    /// <summary>
    /// Marks code that only generated code (bindings, view inflation) uses, so it is kept even
    /// though no hand-written caller refers to it.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public class UsedInGeneratedCodeAttribute : Attribute
    {
    }
}
