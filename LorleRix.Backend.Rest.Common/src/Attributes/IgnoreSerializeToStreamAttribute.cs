using System;

namespace VelreRa.Attributes
{
    /// <summary>
    /// The body is not run through the JSON serializer: a stream is sent as it is, any other value
    /// as the UTF-8 text of its ToString().
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class IgnoreSerializeToStreamAttribute : Attribute
    {
    }
}
