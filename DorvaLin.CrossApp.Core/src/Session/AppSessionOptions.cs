/*
 * Combinable flags: bits 0, 1 and 2 give the values 1, 2 and 4, and Default means no flag is set.
 */
using System;

namespace DorvaLin.CrossApp.Core.Session
{
    [Flags]
    public enum AppSessionOptions
    {
        Default = 0x0,
        SkipNextVerification = 1 << 0,
        KeepTemporarySession = 1 << 1,
        UpdateMetadataCachesOnNextInitialization = 1 << 2
    }
}
