using DorvaLin.Core.DSL.Model.Widget.Definition;

namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    /// <summary>
    /// A property whose value is itself a widget definition, loaded by the widget loader.
    /// </summary>
    public class WidgetProperty : AbstractValueProperty<IBaseWidgetDefinition>
    {
        public IBaseWidgetDefinition Widget => Value;

        public WidgetProperty(IBaseWidgetDefinition widget) : base(widget)
        {
        }
    }
}
