/*
 * Adds product-specific registrations to the shared Android platform registry and names the
 * product assembly.
 */
using System.Reflection;
using DorvaLin.Android.gW.Configuration;
using DorvaLin.Android.gW.Features.PushNotifications;
using DorvaLin.Android.Core;
using DorvaLin.Android.gW.Platform;
using DorvaLin.CrossApp.Core.Configuration;
using DorvaLin.CrossApp.Core.Services.PushNotifications;
using DorvaLin.Core.Base;

namespace DorvaLin.Android.gW;

public class GwPlatformServiceRegistry(GwApplication application) : PlatformServiceRegistry(application)
{
    public override Assembly ProductAssembly => typeof(GwPlatformServiceRegistry).Assembly;

    /// <summary>
    /// Each service is registered as a lazy singleton, so an instance is created on first resolve
    /// rather than at startup.
    /// </summary>
    protected override void RegisterProductServices()
    {
        IOC.RegisterSingletonLazy<Core.Platform.IStorageContentProvider, StorageContentProviderGw>();
        IOC.RegisterSingletonLazy<IOAuthConfiguration, GwOAuthConfiguration>();
        IOC.RegisterSingletonLazy<IPlatformPushNotificationService, GwPlatformPushNotificationService>();
    }
}
