using System;

namespace VelreRa.Attributes
{
    /// <summary>
    /// A request header; the value may hold "{Name}" placeholders. Where a call and its base both
    /// name a header, the call's own value is sent.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class HttpHeaderAttribute : Attribute
    {
        public string Name { get; }

        public string Value { get; }

        public HttpHeaderAttribute(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
