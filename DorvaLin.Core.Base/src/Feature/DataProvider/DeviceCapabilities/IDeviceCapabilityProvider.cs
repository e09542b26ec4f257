namespace DorvaLin.Core.Base.Feature.DataProvider.DeviceCapabilities
{
    /// <summary>
    /// Tells whether the device has a hardware capability (the older app shell's form of
    /// IDeviceInfoProvider.HasCapabilityAsync).
    /// </summary>
    public interface IDeviceCapabilityProvider
    {
        bool IsCapableOf(DeviceCapability capability);
    }
}
