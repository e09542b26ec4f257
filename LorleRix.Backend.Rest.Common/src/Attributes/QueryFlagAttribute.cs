using System;

namespace VelreRa.Attributes
{
    /// <summary>
    /// A bare query flag ("?name"). With a property name, it is sent only while that bool property
    /// of the call is true.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class QueryFlagAttribute : Attribute
    {
        public string Name { get; }

        public string PropertyName { get; }

        public QueryFlagAttribute(string name)
        {
            Name = name;
        }

        public QueryFlagAttribute(string name, string propertyName)
        {
            Name = name;
            PropertyName = propertyName;
        }
    }
}
