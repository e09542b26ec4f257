/*
 * Extends the base widget view model factory with one more widget kind. The base class gets the
 * first chance to match a definition. Only when it returns null is a settings definition turned
 * into a settings view model built through the IOC container.
 */
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.Framework.Form;
using DorvaLin.CrossApp.Core.Modules.Widgets.Settings;

namespace DorvaLin.CrossApp.Core.Modules.Widgets
{
    public class WidgetViewModelFactory : DorvaLin.Core.DSL.ViewModel.WidgetViewModelFactory
    {
        public WidgetViewModelFactory(IConditionHandlerRepository conditionHandlerRepository, DorvaLin.Core.Framework.Widget.Field.IFieldWidgetViewModelFactory fieldWidgetViewModelFactory, IToolbarItemViewModelFactory toolbarItemViewModelFactory) : base(conditionHandlerRepository, fieldWidgetViewModelFactory, toolbarItemViewModelFactory)
        {
        }

        protected override WidgetViewModel CreateMatchingViewModel(IBaseWidgetDefinition widgetDefinition, IFormViewModel formViewModel, IContext context)
        {
            var result = base.CreateMatchingViewModel(widgetDefinition, formViewModel, context);
            // Base matches win, so a definition the base already knows never reaches the settings
            // check below.
            if (result != null)
                return result;

            if (widgetDefinition is DorvaLin.Core.DSL.Model.Widget.Definition.Settings.SettingsDefinition)
                return DorvaLin.Core.Base.IOC.Construct<SettingsViewModel>();

            // Any other definition yields null, the same answer the base gives when it finds no
            // match.
            return null;
        }
    }
}
