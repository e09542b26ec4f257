namespace DorvaLin.Core.DSL.Model.Widget.Definition.Abstract
{
    /// <summary>
    /// A widget showing the dossier of a record: the records linked to it.
    /// </summary>
    public interface IDossierViewerDefinition : IBaseWidgetDefinition
    {
    }
}
