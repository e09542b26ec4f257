/*
 * Parameters for opening the radial menu for a given item at a position. GestureFinished lets
 * RadialMenuOverlayView choose between AutoMove and SemiAutoMove.
 */
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.RadialMenu;

namespace DorvaLin.Android.Core.RadialMenu.Parameter
{
	public class OpenRadialMenuForItemOnViewParameter : OpenRadialMenuForItemParameter, IOpenRadialMenuOnViewParameter
	{
		public bool GestureFinished { get; }

		public OpenRadialMenuForItemOnViewParameter(CrossPoint position, object item, bool gestureFinished)
			: base(position, item)
		{
			GestureFinished = gestureFinished;
		}
	}
}
