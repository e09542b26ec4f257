using System;

namespace VelreRa.Attributes
{
    /// <summary>
    /// A class attribute that carries one text value; "{Name}" placeholders in it are filled from
    /// the rest call's properties when the request is built.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class StringAttribute : Attribute
    {
        public string Value { get; }

        public StringAttribute(string value)
        {
            Value = value;
        }
    }
}
