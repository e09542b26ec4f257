using Android.App;
using Android.Content;
using DorvaLin.Android.Core.Features.DesktopShortcut;

namespace DorvaLin.Android.gW.Features.DesktopShortcut;

/// <summary>
/// Component that receives the call when selecting a new desktop shortcut, After the determination of the options, he can create a new desktop shortcut with the determined settings.
/// </summary>
/// <remarks>
/// Will be called by the shortcut launcher to show the configuration widget.
/// </remarks>
[BroadcastReceiver(
    Exported = false,
    Label = "@string/desktopshortcut_app_title")]
[MetaData("android.appwidget.provider",
    Resource = "@xml/shortcutinfo_apps")]
[IntentFilter(
    new[]
    {
        global::Android.Appwidget.AppWidgetManager.ActionAppwidgetUpdate,
    })]
public sealed class EntranceDesktopShortcutProvider : EntranceDesktopShortcutProviderBase
{
}
