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
        public PIAWidgetViewModelFactory(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IConditionHandlerRepository conditionHandlerRepository, ISuggestionProviderRepository suggestionProviderRepository, DorvaLin.Core.Base.Feature.IFeatureSet featureSet, IFieldActionButtonRepository fieldActionButtonRepository) : base(objectTypeDefinitionRepository, conditionHandlerRepository, suggestionProviderRepository, featureSet, fieldActionButtonRepository)
        {
        }

        protected override WidgetViewModel CreateMatchingViewModel(IBaseWidgetDefinition widgetDefinition, IContext context, FormState formState)
        {
            // Checked before the base call so permissions widgets never reach the default
            // construction; subclasses of PermissionsDefinition match too.
            if (widgetDefinition is PermissionsDefinition)
            {
                // The context and form state are not handed to this view model.
                return IOC.Construct<TortaVelPermissionsViewModel>();
            }

            // All other widgets, and a null definition, go to the base factory.
            return base.CreateMatchingViewModel(widgetDefinition, context, formState);
        }
    }
}
