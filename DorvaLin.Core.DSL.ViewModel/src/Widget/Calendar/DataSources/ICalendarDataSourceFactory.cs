/*
 * Creates the calendar data source for a given object type name.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar.DataSources
{
    public interface ICalendarDataSourceFactory
    {
        ICalendarDataSource Create(ObjectTypeName objectTypeName);
    }
}
