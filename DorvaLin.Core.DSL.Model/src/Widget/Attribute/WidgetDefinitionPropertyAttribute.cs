using System;

namespace DorvaLin.Core.DSL.Model.Widget.Attribute
{
    /// <summary>
    /// Marks a widget definition property that the widget loader fills from the JSON key named in
    /// DefinitionName.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class WidgetDefinitionPropertyAttribute : System.Attribute
    {
        public string DefinitionName { get; set; }
    }
}
