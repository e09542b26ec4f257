/*
 * Calendar view renderer contract: set width, date, day count and records, then render, find
 * records by position and map clicks to times.
 */
using System;
using System.Collections.Generic;
using NGraphics;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Model.Container;

namespace DorvaLin.Core.Drawing.Interface
{
    public interface ICalendarContentRenderer : IRenderable, IRenderedModelResolver, IDisposable
	{
		double CalendarWidth { get; set; }
		DateTime SelectedDate { get; set; }
		int NumberOfDisplayedDays { get; set; }

		IList<DrawableRecordBase> ItemsSource { get; set; }

		DateTime? GetTimeFromClickedPosition(double xPosition, double yPosition);
	}
}
