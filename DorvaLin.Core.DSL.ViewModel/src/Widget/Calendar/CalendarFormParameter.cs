/*
 * Holds the inputs for opening a calendar form: the view to show, an optional start date, the
 * permission owners, and an optional callback that receives the calendar configurator.
 */
using System;
using System.Collections.Generic;

using DorvaLin.Core.Framework.Form;

using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar
{
    public class CalendarFormParameter : IFormParameter
    {
        public GUID ViewGuid { get; set; }

        public DateTime? InitialDate { get; set; }

        public IReadOnlyCollection<GUID> PermissionOwnerGuids { get; set; }

        public Action<ICalendarConfigurator> CustomCalendarConfigurationAction { get; set; }
    }
}
