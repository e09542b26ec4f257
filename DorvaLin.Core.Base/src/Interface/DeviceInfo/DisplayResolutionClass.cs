#pragma warning disable 1591 // Missing XML-comment

namespace DorvaLin.Core.Base.Interface.DeviceInfo
{
    /// <summary>
    /// Undefined is 0, so it is the value of an unset field.
    /// </summary>
    public enum DisplayResolutionClass
    {
        Undefined = 0,
        Normal = 1,
        High = 2,
        XHigh = 3,
        XXHigh = 4,

        /// <summary>
        /// The platform provider's names by screen density: Standard (1x), Hq (1.5x), Retina2X,
        /// Retina3X name the classes above; Low, below 1x, has no class of its own and stays
        /// Undefined.
        /// </summary>
        Low = Undefined,
        Standard = Normal,
        Hq = High,
        Retina2X = XHigh,
        Retina3X = XXHigh,
    }
}
