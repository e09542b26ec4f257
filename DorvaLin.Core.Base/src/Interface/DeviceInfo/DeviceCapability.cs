/*
 * Names the hardware capabilities that can be checked; Camera, value 0, is the only member.
 */
#pragma warning disable 1591 // Missing XML-comment

namespace DorvaLin.Core.Base.Interface.DeviceInfo
{
    public enum DeviceCapability
    {
        Camera, 
    }
}
