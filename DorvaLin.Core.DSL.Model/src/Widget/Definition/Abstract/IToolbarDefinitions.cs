namespace DorvaLin.Core.DSL.Model.Widget.Definition.Abstract
{
    /// <summary>
    /// A bar of buttons aligned left, centred or right.
    /// </summary>
    public interface IToolbarDefinition : IContainerDefinition, IAlignedItemDefinition
    {
    }

    /// <summary>
    /// An entry of a toolbar's list that runs a command.
    /// </summary>
    public interface IToolbarCommandItemDefinition : IWidgetDefinition, ICommandItemDefinition
    {
    }
}
