namespace DorvaLin.Core.DSL.Model.Widget.Definition.Abstract
{
    /// <summary>
    /// A widget holding a list of child widgets.
    /// </summary>
    public interface IContainerDefinition : IWidgetDefinition, IMultipleChildOwnerWidgetDefinition
    {
    }
}
