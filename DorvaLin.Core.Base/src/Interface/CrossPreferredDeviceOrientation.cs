/*
 * Orientation preferences with explicit values 0 through 7, so each name's number stays fixed if
 * members are reordered.
 */
namespace DorvaLin.Core.Base.Interface
{
    public enum CrossPreferredDeviceOrientation
    {
        Default = 0,  //Automatically defaults to the platform's preference
        Portrait = 1,
        PortraitUpsideDown = 2,
        PortraitAny = 3,
        LandscapeLeft = 4,
        LandscapeRight = 5,
        LandscapeAny = 6,
        Any = 7,
    }
}
