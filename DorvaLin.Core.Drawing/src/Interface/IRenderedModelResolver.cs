/*
 * Maps a drawn x/y position back to the record shown there.
 */
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.Model.Container;

namespace DorvaLin.Core.Drawing.Interface
{
	public interface IRenderedModelResolver
	{
		DrawableRecordBase GetRecordFromPosition(double xPosition, double yPosition);
	}
}
