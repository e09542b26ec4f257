using System;

namespace VelreRa.Attributes
{
    /// <summary>
    /// A query parameter. With a value, it is sent as "name=value" (placeholders filled, the value
    /// escaped) and left out when the value comes out empty; without one, the bare name is sent.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class QueryParameterAttribute : Attribute
    {
        public string Name { get; }

        public string Value { get; }

        public QueryParameterAttribute(string name)
        {
            Name = name;
        }

        public QueryParameterAttribute(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
