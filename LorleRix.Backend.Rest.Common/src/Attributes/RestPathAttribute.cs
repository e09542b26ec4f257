using System;

namespace VelreRa.Attributes
{
    /// <summary>
    /// The call's path below the service base path, e.g. "type/{ObjectType}/{Gguid}".
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RestPathAttribute : StringAttribute
    {
        public RestPathAttribute(string value)
            : base(value)
        {
        }
    }
}
