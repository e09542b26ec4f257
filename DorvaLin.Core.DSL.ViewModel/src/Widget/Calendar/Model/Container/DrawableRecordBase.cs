/*
 * Base for records laid out in the calendar grid. It holds the interval used for overlap checks
 * and the layout state written in stages. CalendarItemGroup sets Column and ColumnSpan,
 * ArrangeItem derives the percentages, and the extension methods set TopPosition and Height.
 * ObjectTypeName and OwnerName return default values unless a derived class overrides them.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Coloring;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Model.Container.Interface;

using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Model.Container
{
    public abstract class DrawableRecordBase : DrawableItemBase, IIntersectingInterval
    {
        public double LeftPercentage { get; set; }

        public double WidthPercentage { get; set; }

        public int ColumnSpan { get; set; }

        public int Column { get; set; }

        public int Row { get; set; }

        public CrossPoint TopPosition { get; set; }

        public double Height { get; set; }

        public DrawableItemColors Colors { get; set; }

        public virtual ObjectTypeName ObjectTypeName { get; }

        public virtual string OwnerName { get; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public IList<string> RequiredIconNameList { get; } = new List<string>();

        protected DrawableRecordBase(DateTime startDate, DateTime endDate)
        {
            StartDate = startDate;
            EndDate = endDate;
            // Starts at the origin so that SetTopYPosition always has an X value to keep.
            TopPosition = new CrossPoint(0.0, 0.0);
        }

        /// <summary>
        /// Does nothing by default. Only subclasses that override it, such as
        /// CalendarDrawableRecord, receive horizontal placement.
        /// </summary>
        public virtual void ArrangeItem(int columnCount)
        {

        }
    }
}
