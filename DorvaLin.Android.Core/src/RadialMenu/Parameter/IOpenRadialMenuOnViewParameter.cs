/*
 * Reports whether the gesture that opens the radial menu has finished.
 */
namespace DorvaLin.Android.Core.RadialMenu.Parameter
{
	public interface IOpenRadialMenuOnViewParameter
    {
        bool GestureFinished { get; }
    }
}
