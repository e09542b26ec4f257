using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Model.Container;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Model
{
    /// <summary>
    /// The records of one calendar day, laid out: each placed by its times, overlapping ones side by side.
    /// </summary>
    public sealed class CalendarDayModel
    {
        private readonly ICalendarRowHeightProvider _rowHeightProvider;

        public ObservableCollection<DrawableRecordBase> Records { get; set; }

        public List<CalendarItemGroup> CalendarItemGroups { get; set; }

        public CalendarDayModel(ICalendarRowHeightProvider rowHeightProvider)
        {
            _rowHeightProvider = rowHeightProvider;
        }

        /// <summary>
        /// Sets each record's position and height from its times, collects records that overlap (directly or through
        /// others) into one group whose columns share the day's width, and widens records into free columns.
        /// </summary>
        public void ArrangeItems()
        {
            foreach (var record in Records.OrderBy(record => record.StartDate).ThenByDescending(record => record.EndDate))
            {
                record.SetTopYPosition(_rowHeightProvider);
                record.SetHeight(_rowHeightProvider);

                var overlappingGroups = CalendarItemGroups.Where(group => group.Intersects(record)).ToList();
                if (!overlappingGroups.Any())
                {
                    CalendarItemGroups.Add(new CalendarItemGroup(record));
                    continue;
                }

                // A record that bridges several groups joins them into one.
                var group = overlappingGroups[0];
                foreach (var otherGroup in overlappingGroups.Skip(1))
                {
                    group.MergeItemGroup(otherGroup);
                    CalendarItemGroups.Remove(otherGroup);
                }

                group.AddNewRecord(record);
            }

            foreach (var group in CalendarItemGroups)
            {
                group.StretchItems();
                group.FinalizeItems();
            }
        }
    }
}
