/*
 * Android application entry for the product. It lists the desktop shortcut widget providers and
 * builds the service registry by wrapping the platform registry in the product registry.
 */
using DorvaLin.CrossApp.gW;
using Android.App;
using Android.Runtime;
using DorvaLin.Android.Core;
using DorvaLin.Android.Core.Features.DesktopShortcut;
using DorvaLin.Android.gW.Features.DesktopShortcut;
using DorvaLin.CrossApp.Core;

namespace DorvaLin.Android.gW;

[Application(
    HardwareAccelerated = true,
    ResizeableActivity = true,
    AllowBackup = true)]
public class GwApplication : ApplicationBase
{
    /// <summary>
    /// The JNI constructor lets the Android runtime create this managed instance for an existing
    /// Java object.
    /// </summary>
    protected GwApplication(IntPtr javaReference, JniHandleOwnership transfer)
        : base(javaReference, transfer)
    {
    }

    public override Type[] WidgetProviderTypes { get; } =
    [
        typeof(CreationDesktopShortcutProvider),
        typeof(EntranceDesktopShortcutProvider),
    ];

    /// <summary>
    /// The platform registry gets this application instance, and the product registry wraps it.
    /// </summary>
    protected override ServiceRegistry CreateServiceRegistry()
    {
        return new GwServiceRegistry(new GwPlatformServiceRegistry(this));
    }
}
