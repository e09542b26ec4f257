/*
 * Defines a widget that is both a mass data viewer and a dossier viewer, with a count of items
 * shown. It carries no JsonConverter attribute of its own.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.List
{
    public interface IDossierListDefinition : IWidgetDefinition, IMassDataViewerDefinition, IDossierViewerDefinition
    {
        int ItemsShown { get; set; }
    }
}
