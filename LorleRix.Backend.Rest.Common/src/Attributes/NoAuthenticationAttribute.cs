using System;

namespace VelreRa.Attributes
{
    /// <summary>
    /// The request is sent without the user's credentials.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class NoAuthenticationAttribute : Attribute
    {
    }
}
