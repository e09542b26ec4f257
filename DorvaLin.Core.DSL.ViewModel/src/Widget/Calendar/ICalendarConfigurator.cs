/*
 * Fluent builder for calendar settings: every call returns a configurator so calls can be chained
 * while adding permissions and object types and setting view mode, shown date and holiday display.
 */
using System;
using System.Collections.Generic;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Widget.Definition.Calendar;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar
{
    /// <summary>
    /// Configurators are not immutable for performance reasons.
    /// </summary>
    public interface ICalendarConfigurator
    {
        ICalendarConfigurator AddPermission(IPermissionObject permission);
        ICalendarConfigurator AddPermissions(IEnumerable<IPermissionObject> permissions);
        /// <summary>
        /// Only permissions can be cleared; object type names, once added, have no matching clear
        /// call.
        /// </summary>
        ICalendarConfigurator ClearPermissions();

        ICalendarConfigurator AddObjectTypeName(ObjectTypeName objectTypeName);
        ICalendarConfigurator AddObjectTypeNames(IEnumerable<ObjectTypeName> objectTypeNames);

        ICalendarConfigurator SetViewMode(CalendarViewMode? viewMode);
        ICalendarConfigurator SetShowDate(DateTime? showDate);

        ICalendarConfigurator SetShowPublicHolidays(bool showPublicHolidays);
    }
}
