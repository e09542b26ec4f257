using System;

namespace DorvaLin.Core.Framework.WebApp.Interop
{
    /// <summary>
    /// Exposes a native property to web apps under the given name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class WebAppInteropObjectPropertyAttribute : Attribute
    {
        public WebAppInteropObjectPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
