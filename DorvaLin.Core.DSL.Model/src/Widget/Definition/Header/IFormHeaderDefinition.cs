namespace DorvaLin.Core.DSL.Model.Widget.Definition.Header
{
    /// <summary>
    /// A widget that may stand as the header of a form or of one of its states.
    /// </summary>
    public interface IFormHeaderDefinition : IBaseWidgetDefinition
    {
    }
}
