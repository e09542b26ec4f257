namespace DorvaLin.Core.DSL.Model.Widget.Definition.Abstract
{
    /// <summary>
    /// A section of the cockpit, the overview of the day.
    /// </summary>
    public interface ICockpitDefinition : IWidgetDefinition
    {
    }
}
