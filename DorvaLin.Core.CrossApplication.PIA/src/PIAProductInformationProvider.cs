/*
 * Reports version 0.0.0, creating a new Version object on each read of ProductVersion.
 */
using System;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.CrossApplication.PIA
{
    internal class PIAProductInformationProvider : ProductInformationProviderBase
    {
        public override Version ProductVersion => new Version(0, 0, 0);
    }
}
