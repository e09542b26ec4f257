using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Embedded
{
    /// <summary>
    /// A widget showing a web page inside the form.
    /// </summary>
    public interface IHtmlFrameDefinition : IWidgetDefinition
    {
    }
}
