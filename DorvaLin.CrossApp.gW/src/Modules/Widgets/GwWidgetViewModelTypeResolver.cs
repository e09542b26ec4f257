/*
 * Chooses the view model type for a widget definition. Four definition kinds get product-specific
 * view models, and every other kind is passed to the base resolver.
 */
using System;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.StandardAddress;
using DorvaLin.Core.DSL.Model.Widget.Definition.Calendar;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.TimeRecord;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.CrossApp.Core.Modules.Widgets;

namespace DorvaLin.CrossApp.gW.Modules.Widgets
{
    internal class GwWidgetViewModelTypeResolver : AppWidgetViewModelTypeResolver
    {
        public override Type Resolve(IBaseWidgetDefinition widgetDefinition)
        {
            // Type patterns also match subclasses, and cases are tried top to bottom, so the first
            // matching case wins if these definition types are related.
            switch (widgetDefinition)
            {
                case BirthdayListDefinition _:
                    return typeof(GwBirthdayListViewModel);

                case StandardPhoneFieldWidgetDefinition _:
                    return typeof(GwStandardPhoneFieldViewModel);

                case StandardEmailFieldWidgetDefinition _:
                    return typeof(GwStandardEmailFieldViewModel);

                case TimeRecordingCalendarDefinition _:
                    return typeof(GwTimeRecordingCalendarViewModel);

                // Falling through to the base keeps all of its mappings for kinds not overridden
                // above.
                default:
                    return base.Resolve(widgetDefinition);
            }
        }
    }
}
