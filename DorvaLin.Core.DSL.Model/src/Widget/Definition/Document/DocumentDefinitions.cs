using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Document
{
    /// <summary>
    /// The actions on a document (open, share, ...) as a group of buttons.
    /// </summary>
    public interface IDocumentActionGroupDefinition : IWidgetDefinition
    {
    }

    [WidgetDefinitionFullName("smartdesign.document.DocumentActionGroup")]
    public class DocumentActionGroupDefinition : WidgetDefinition, IDocumentActionGroupDefinition
    {
    }

    [WidgetDefinitionFullName("smartdesign.document.DocumentActions")]
    public class DocumentActionsDefinition : WidgetDefinition
    {
    }
}
