namespace DorvaLin.Core.DSL.Model.Widget.Definition.Abstract
{
    /// <summary>
    /// A group of cockpit sections.
    /// </summary>
    public interface ICockpitGroupDefinition : IContainerDefinition
    {
    }
}
