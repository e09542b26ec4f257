/*
 * Supplies two product keys, a general one and a device-specific one.
 */
namespace LorleRix.Backend.Interface.Http
{
    public interface IProductKeyProvider
    {
        string GeneralProductKey { get; }

        string DeviceSpecificProductKey { get; }
    }
}
