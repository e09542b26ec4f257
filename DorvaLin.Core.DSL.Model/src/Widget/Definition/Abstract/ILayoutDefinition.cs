namespace DorvaLin.Core.DSL.Model.Widget.Definition.Abstract
{
    /// <summary>
    /// A container that arranges its children (vertically, horizontally, stacked).
    /// </summary>
    public interface ILayoutDefinition : IContainerDefinition
    {
    }
}
