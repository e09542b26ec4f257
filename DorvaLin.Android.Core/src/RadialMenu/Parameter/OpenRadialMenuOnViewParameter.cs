/*
 * Parameters for opening the radial menu over an Android View at a position. GestureFinished
 * selects how the overlay chooses its display behaviour when shown.
 */
using Android.OS;
using Android.Views;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.RadialMenu;

namespace DorvaLin.Android.Core.RadialMenu.Parameter
{
	public class OpenRadialMenuOnViewParameter : OpenRadialMenuParameter, IOpenRadialMenuOnViewParameter
	{
		public View View { get; }
		
		public bool GestureFinished { get; }

		public OpenRadialMenuOnViewParameter(CrossPoint position, View view, bool gestureFinished)
			: base(position)
		{
			View = view;
			GestureFinished = gestureFinished;
		}
	}
}
