/*
 * A pluggable widget factory. TryCreate follows the try pattern: it returns whether it built a
 * view model for the definition and form, and passes that view model out. A flag states whether
 * this factory takes precedence over default widget creation.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.Framework.Widget {
    public interface ICustomWidgetFactory {

        bool HasPrecedenceOverDefaultWidgetCreation { get; }

        bool TryCreate<TWidgetDefinition>(TWidgetDefinition widgetDefinition, IFormViewModel formViewModel,
            out WidgetViewModel widgetViewModel)
                where TWidgetDefinition : class, IBaseWidgetDefinition;

    }

}
