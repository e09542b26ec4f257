/*
 * Creates the widget view model for a field widget definition, given the form state and the
 * context to use.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.Model.Form;
using LorleRix.DomainEntity;
using DorvaLin.Core.Framework.Context;

namespace DorvaLin.Core.Framework.Widget.Field {
    public interface IFieldWidgetViewModelFactory {
        WidgetViewModel Create(IFieldWidgetDefinition fieldWidgetDefinition, FormState formState, IContext context);
    }
}
