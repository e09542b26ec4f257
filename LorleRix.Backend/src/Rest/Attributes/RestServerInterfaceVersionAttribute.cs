/*
 * Class attribute holding the version segment that AssemblePath places before the RestPath value.
 */
using System;

namespace LorleRix.Backend.Rest.Attributes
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
