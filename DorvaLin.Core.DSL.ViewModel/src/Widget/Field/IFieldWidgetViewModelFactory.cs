using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.Framework.Context;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    /// <summary>
    /// An abstract factory for creating field widget view models based on a field widget definition and a form state.
    /// </summary>
    public interface IFieldWidgetViewModelFactory
    {
        /// <summary>
        /// Creates a field widget view model.
        /// </summary>
        /// <param name="fieldWidgetDefinition">The field widget definition.</param>
        /// <param name="formState">The form state.</param>
        /// <param name="context">The context.</param>
        /// <returns>A field widget view model.</returns>
        FieldViewModel Create(IFieldWidgetDefinition fieldWidgetDefinition, FormState formState, IContext context);
    }
}
