/*
 * Extends the shared widget view model factory so that three widget kinds get TortaVel view
 * models: birthday lists, standard phone fields and standard email fields. The checks run in order
 * and the first match returns. Any other definition goes to the base implementation with the same
 * three arguments.
 */
using DorvaLin.Core.Base;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.StandardAddress;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.CrossApp.Core.Modules.Widgets;

namespace DorvaLin.CrossApp.TortaVel.Modules.Widgets
{
    internal class TortaVelWidgetViewModelFactory : WidgetViewModelFactory
    {
        public TortaVelWidgetViewModelFactory(
            IConditionHandlerRepository conditionHandlerRepository,
            DorvaLin.Core.Framework.Widget.Field.IFieldWidgetViewModelFactory fieldWidgetViewModelFactory,
            IToolbarItemViewModelFactory toolbarItemViewModelFactory)
            : base(conditionHandlerRepository, fieldWidgetViewModelFactory, toolbarItemViewModelFactory)
        {
        }

        protected override WidgetViewModel CreateMatchingViewModel(
            IBaseWidgetDefinition widgetDefinition,
            IFormViewModel formViewModel,
            IContext context)
        {
            // The checks use `is`, so subclasses of these definitions also get the TortaVel view
            // model. A null definition matches none of them and is passed on to the base method.
            if (widgetDefinition is BirthdayListDefinition)
            {
                // These view models come from the IOC container with no arguments. formViewModel
                // and context are not handed over on these three paths, only on the base path
                // below.
                return IOC.Construct<TortaVelBirthdayListViewModel>();
            }

            if (widgetDefinition is StandardPhoneFieldWidgetDefinition)
            {
                return IOC.Construct<TortaVelStandardPhoneFieldViewModel>();
            }

            if (widgetDefinition is StandardEmailFieldWidgetDefinition)
            {
                return IOC.Construct<TortaVelStandardEmailFieldViewModel>();
            }

            var matchingViewModel = base.CreateMatchingViewModel(widgetDefinition, formViewModel, context);
            return matchingViewModel;
        }
    }
}
