/*
 * Receives SEND share intents of any MIME type and passes them to the shared file activation base,
 * with no fallback extension override. It runs in its own single-instance task and leaves no
 * history or recents entry.
 */
using Android.App;
using Android.Content.PM;
using DorvaLin.Android.Core.Features.FileActivation;

namespace DorvaLin.Android.gW.Features.FileActivation;

[Activity(
    ExcludeFromRecents = true,
    Exported = true,
    LaunchMode = LaunchMode.SingleInstance,
    NoHistory = true,
    TaskAffinity = "")]
[IntentFilter(
    new[] { "android.intent.action.SEND" },
    Categories = new[]
    {
        "android.intent.category.DEFAULT",
        "android.intent.category.BROWSABLE",
    },
    DataMimeTypes = new[] { "*/*" },
    DataPathPattern = ".*\\.*")]
public class SharedFileActivationActivity: FileActivationActivityBase
{
}
