/*
 * Builds widget view models for PIA forms: definitions of the permissions kind get a dedicated
 * view model, and every other definition takes the base factory's path unchanged.
 */
namespace DorvaLin.Core.CrossApplication.PIA
{
    using DorvaLin.Core.Base;
    using DorvaLin.Core.DSL.Model;
    using DorvaLin.Core.DSL.Model.Form;
    using DorvaLin.Core.DSL.Model.Widget.Definition;
    using DorvaLin.Core.DSL.Model.Widget.Definition.Permissions;
    using DorvaLin.Core.DSL.ViewModel;
    using DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton;
    using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
    using DorvaLin.Core.Framework.Condition;
    using DorvaLin.Core.Framework.Context;
    using DorvaLin.Core.Framework.Data.Suggestion.Provider;
    using DorvaLin.Core.Framework.Widget;

    internal class PIAWidgetViewModelFactory : WidgetViewModelFactory
    {
        /// <summary>
        /// The three dependencies go straight to the base factory, and this subclass keeps no state
        /// of its own.
        /// </summary>
        public PIAWidgetViewModelFactory(IConditionHandlerRepository conditionHandlerRepository, Framework.Widget.Field.IFieldWidgetViewModelFactory fieldWidgetViewModelFactory, DSL.ViewModel.Widget.Header.IToolbarItemViewModelFactory toolbarItemViewModelFactory) : base(conditionHandlerRepository, fieldWidgetViewModelFactory, toolbarItemViewModelFactory)
        {
        }

        protected override WidgetViewModel CreateMatchingViewModel(IBaseWidgetDefinition widgetDefinition, Framework.Form.IFormViewModel formViewModel, IContext context)
        {
            // The type test also matches subclasses of PermissionsDefinition, which therefore take
            // this branch before the base factory ever sees them.
            if (widgetDefinition is PermissionsDefinition)
            {
                // The form and context are not handed to this view model.
                return IOC.Construct<TortaVelPermissionsViewModel>();
            }

            // Every other definition, null included since the type test fails on null, is passed
            // on untouched with its form and context.
            return base.CreateMatchingViewModel(widgetDefinition, formViewModel, context);
        }
    }
}
