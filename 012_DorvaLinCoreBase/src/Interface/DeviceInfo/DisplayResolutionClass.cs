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
    }
}
