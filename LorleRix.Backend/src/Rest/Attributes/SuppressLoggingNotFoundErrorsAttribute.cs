/*
 * Memberless marker for call classes; its presence alone is the signal.
 */
using System;

namespace LorleRix.Backend.Rest.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SuppressLoggingNotFoundErrorsAttribute : Attribute
    {
    }
}
