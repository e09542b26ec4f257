/*
 * A callback that receives the radial menu view model an event concerns.
 */
namespace DorvaLin.Core.Framework.RadialMenu
{
    public delegate void RadialMenuEventHandler(RadialMenuViewModel radialMenuViewModel);
}
