using System;

namespace DorvaLin.Core.DSL.Model.Widget.Attribute
{
    /// <summary>
    /// Registers a widget definition class under the full name the server sends for it; the
    /// WidgetDefinitionFactory maps each name to its class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class WidgetDefinitionFullNameAttribute : System.Attribute
    {
        public string FullName { get; }

        public WidgetDefinitionFullNameAttribute(string fullName)
        {
            FullName = fullName;
        }
    }
}
