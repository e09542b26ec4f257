/*
 * Flag set; OpenSystemSettingsIfDisabled is bit 0, value 1.
 */
using System;

namespace DorvaLin.CrossApp.Core.Services.PushNotifications
{
    [Flags]
    public enum PushNotificationOptions
    {
        None = 0,
        OpenSystemSettingsIfDisabled = 1 << 0
    }
}
