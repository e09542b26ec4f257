/*
 * Gathers overlapping records and places them side by side in columns. The constructor puts the
 * first record in column 0. AddNewRecord gives each later record the lowest column where it
 * overlaps nothing and opens a new column when none is free. It also widens the group's time span.
 * MergeItemGroup moves another group's records in and then empties that group. StretchItems widens
 * each record's ColumnSpan into free columns to its right. FinalizeItems must run last, because
 * ArrangeItem reads Column and ColumnSpan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Model.Container.Interface;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Model.Container
{
    public sealed class CalendarItemGroup : IIntersectingInterval
    {
        public readonly List<DrawableRecordBase> Records;

        /// <summary>
        /// Holds the highest column index in use, not a count, so a group with a single column has
        /// Columns 0.
        /// </summary>
        public int Columns { get; private set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public CalendarItemGroup(DrawableRecordBase drawableRecord)
        {
            StartDate = drawableRecord.StartDate;
            EndDate = drawableRecord.EndDate;
            Columns = 0;

            drawableRecord.Column = Columns;

            Records = new List<DrawableRecordBase> { drawableRecord };
        }

        public void StretchItems()
        {
            foreach (var record in Records)
            {
                // The span grows one column at a time and stops at the first column that holds an
                // overlapping record. With Columns 2 and a clash only in column 2, a record in
                // column 0 ends with ColumnSpan 1.
                for (var nextColumn = record.Column + 1; nextColumn <= Columns; nextColumn++)
                {
                    var container = record;

                    if (Records.Any(ic => ic.Column == nextColumn && ic.Intersects(container)))
                    {
                        break;
                    }

                    record.ColumnSpan++;
                }
            }
        }

        public void AddNewRecord(DrawableRecordBase drawableRecord)
        {
            var drawableRecordFits = false;

            // Scans columns 0 through Columns inclusive and takes the first one with no
            // overlapping record.
            for (var index = 0; index <= Columns; index++)
            {
                if (!Records.Any(cd => cd.Column == index && cd.Intersects(drawableRecord)))
                {
                    drawableRecord.Column = index;
                    drawableRecordFits = true;
                    break;
                }
            }

            if (!drawableRecordFits)
            {
                Columns++;
                drawableRecord.Column = Columns;
            }

            Records.Add(drawableRecord);

            // Widening StartDate and EndDate keeps the group's own interval covering every record.
            // Because the group is itself an IIntersectingInterval, later overlap checks against
            // the group rely on this.
            SetNewGroupSize(drawableRecord);
        }

        private void SetNewGroupSize(DrawableRecordBase drawableItem)
        {
            if (drawableItem.StartDate < StartDate)
            {
                StartDate = drawableItem.StartDate;
            }

            if (drawableItem.EndDate > EndDate)
            {
                EndDate = drawableItem.EndDate;
            }
        }

        /// <summary>
        /// Each merged record is placed again through AddNewRecord, so its Column is reassigned to
        /// fit this group.
        /// </summary>
        public void MergeItemGroup(CalendarItemGroup group)
        {
            foreach (var record in group.Records)
            {
                AddNewRecord(record);
            }

            // Only the other group's list is cleared. The records now belong to this group.
            group.Dispose();
        }

        public void Dispose()
        {
            Records.Clear();
        }

        /// <summary>
        /// Passes Columns, the last index, to each record. CalendarDrawableRecord turns it into a
        /// column count.
        /// </summary>
        public void FinalizeItems()
        {
            foreach (var drawableCalendarRecord in Records)
            {
                drawableCalendarRecord.ArrangeItem(Columns);
            }
        }
    }
}
