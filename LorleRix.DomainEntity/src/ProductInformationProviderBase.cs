/*
 * Checks a server version against the product version that subclasses supply.
 */
using System;

namespace LorleRix.DomainEntity
{
    public abstract class ProductInformationProviderBase : IProductInformationProvider
    {
        public abstract Version ProductVersion { get; }

        public bool IsMajorVersionSupported(Version serverVersion)
        {
            return serverVersion.Major >= ProductVersion.Major;
        }

        public bool IsMinorVersionSupported(Version serverVersion)
        {
            // Up to 18.1.0 the server must reach the full product version. Above that, only the
            // major number counts: server 19.0 passes for product 19.4, since 19 >= 19.
            if (serverVersion <= new Version("18.1.0"))
            {
                return serverVersion >= ProductVersion;
            }

            return IsMajorVersionSupported(serverVersion);
        }
    }
}
