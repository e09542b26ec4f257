using Android.App;
using Android.Content;
using DorvaLin.Android.Core.Features.DesktopShortcut;

namespace DorvaLin.Android.gW.Features.DesktopShortcut;

/// <summary>
/// Component that receives the call to create a new desktop shortcut.
/// </summary>
/// <remarks>
/// The determined descriptions are used to define a desktop shortcut.
/// </remarks>
[BroadcastReceiver(
    Exported = false,
    Label = "@string/desktopshortcut_type_title")]
[MetaData("android.appwidget.provider",
    Resource = "@xml/shortcutinfo_types")]
[IntentFilter(
    new[]
    {
        global::Android.Appwidget.AppWidgetManager.ActionAppwidgetUpdate,
    })]
public sealed class CreationDesktopShortcutProvider : CreationDesktopShortcutProviderBase
{
}
