/*
 * Widget contract carrying an IntentProperty, the kind of override that
 * IntentDefinition.CreateOverriddenIntent accepts.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Internal
{
    public interface IDossierButtonDefinition : IWidgetDefinition
    {
        IntentProperty Intent { get; set; }
    }
}
