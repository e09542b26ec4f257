/*
 * Attribute restricted to classes that passes its single string value straight to the
 * StringAttribute base constructor.
 */
using VelreRa.Attributes;
using System;

namespace LorleRix.Backend.Rest.Common.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class RestServerInterfaceVersionAttribute : StringAttribute
    {
        public RestServerInterfaceVersionAttribute(string value)
            : base(value)
        {
        }
    }
}
