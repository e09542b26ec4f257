/*
 * Class attribute holding a relative path template whose {Name} placeholders get substituted.
 */
using System;

namespace LorleRix.Backend.Rest.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class RestPathAttribute : StringAttribute
    {
        public RestPathAttribute(string value)
            : base(value)
        {
        }
    }
}
