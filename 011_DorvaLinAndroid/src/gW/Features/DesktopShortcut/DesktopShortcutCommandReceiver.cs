using Android.App;
using Android.Content;
using DorvaLin.Android.Core.Features.DesktopShortcut;

namespace DorvaLin.Android.gW.Features.DesktopShortcut;

/// <summary>
/// Component that receives a call of the desktop shortcut.
/// </summary>
[IntentFilter(
    new[]
    {
        "example.genesisworld.dorvalin.x8.DESKTOP_SHORTCUT",
    })]
public sealed class DesktopShortcutCommandReceiver:DesktopShortcutCommandReceiverBase
{
}
