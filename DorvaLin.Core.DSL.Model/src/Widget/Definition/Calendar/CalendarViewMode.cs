/*
 * Calendar view modes. The EnumMember values give the serialized names, and Day is the zero
 * default.
 */
using System.Runtime.Serialization;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Calendar
{
    public enum CalendarViewMode
    {
        [EnumMember(Value = "DAY_VIEW")]
        Day,

        [EnumMember(Value = "WEEK_VIEW")]
        Week,

        [EnumMember(Value = "MONTH_VIEW")]
        Month,
    }
}
