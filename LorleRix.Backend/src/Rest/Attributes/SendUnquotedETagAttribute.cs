/*
 * Empty marker attribute that may be applied only to classes.
 */
using System;

namespace LorleRix.Backend.Rest.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SendUnquotedETagAttribute : Attribute
    {
    }
}
