using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.List
{
    /// <summary>
    /// Base of the list definitions: what runs when an entry is tapped.
    /// </summary>
    public abstract class ListBaseDefinition : WidgetDefinition, IListBaseDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "entryAction")]
        public virtual ActionProperty EntryAction { get; set; }
    }
}
