/*
 * Creates a widget view model from a widget definition for a form. Optional arguments, all null by
 * default, are a custom context, a form state that overrides the mode, and a custom widget
 * factory.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Common;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Context;

namespace DorvaLin.Core.Framework.Widget {
    public interface IWidgetViewModelFactory {
        /// <summary>
        /// 
        /// Implementors should pass the customContext to the child widgets if any.
        /// 
        /// </summary>
        WidgetViewModel CreateWidgetViewModel(
            IBaseWidgetDefinition widgetDefinition,
            IFormViewModel formViewModel,
            IContext customContext = null,
            FormState? modeOverride = null,
            ICustomWidgetFactory customWidgetFactory = null
            );
    }
}
