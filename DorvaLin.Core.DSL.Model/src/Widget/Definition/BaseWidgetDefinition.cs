namespace DorvaLin.Core.DSL.Model.Widget.Definition
{
    /// <summary>
    /// A definition that only names a widget, for widgets that view models create themselves
    /// rather than from the app definitions.
    /// </summary>
    public class BaseWidgetDefinition : IBaseWidgetDefinition
    {
        public string Name { get; set; }
    }
}
