namespace DorvaLin.Core.Base.Feature.DataProvider.DeviceCapabilities
{
    /// <summary>
    /// The hardware capabilities IDeviceCapabilityProvider answers for.
    /// </summary>
    public enum DeviceCapability
    {
        Camera,
    }
}
