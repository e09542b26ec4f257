using System;

namespace DorvaLin.Core.Framework.WebApp.Interop
{
    /// <summary>
    /// Exposes a native method to web apps under the given name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class WebAppInteropObjectMethodAttribute : Attribute
    {
        public WebAppInteropObjectMethodAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
