/*
 * Holds an optional date and the permission objects passed to the constructor, for use as a custom
 * form parameter; ToList copies the params array into a new list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorleRix.DomainEntity;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar
{
    public class CalendarParameter : ICustomFormParameter
    {
        public DateTime? DateTime { get; }

        public IEnumerable<IPermissionObject> PermissionOwners { get; }

        public CalendarParameter(DateTime? dateTime, params IPermissionObject[] permissions)
        {
            DateTime = dateTime;
            PermissionOwners = permissions.ToList();
        }
    }
}
