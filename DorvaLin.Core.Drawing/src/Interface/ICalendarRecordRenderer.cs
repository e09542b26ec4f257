/*
 * Draws one calendar record at a horizontal offset, scaled by DayWidth.
 */
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Model.Container;

namespace DorvaLin.Core.Drawing.Interface
{
	public interface ICalendarRecordRenderer
	{
		double DayWidth { get; set; }
		void Render(INGraphicsCanvas canvas, DrawableRecordBase drawableCalendarRecord, double xOffset);
	}
}
