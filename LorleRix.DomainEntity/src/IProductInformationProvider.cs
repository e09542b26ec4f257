/*
 * Reports the product version and whether a server version's major or minor level is supported.
 */
using System;

namespace LorleRix.DomainEntity
{
    public interface IProductInformationProvider
    {
        Version ProductVersion { get; }

        bool IsMajorVersionSupported(Version serverVersion);

        bool IsMinorVersionSupported(Version serverVersion);
    }
}
