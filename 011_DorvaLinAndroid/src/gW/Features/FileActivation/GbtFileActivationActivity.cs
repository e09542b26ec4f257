/*
 * Opens .gbt files handed over by VIEW intents and leaves the processing to the shared file
 * activation base. The file-scheme filter also matches on the path suffix. The content-scheme
 * filter cannot, because content URIs carry no usable file name, so it matches by MIME type alone.
 * The activity runs in its own task and leaves no history or recents entry.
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
    new[] { "android.intent.action.VIEW" },
    Categories = new[]
    {
        "android.intent.category.DEFAULT",
        "android.intent.category.BROWSABLE",
    },
    DataScheme = "file",
    DataMimeTypes = new[] { "text/gbt", "application/gbt", "application/octet-stream" },
    DataPathPattern = ".*\\.gbt")]
[IntentFilter(
    new[] { "android.intent.action.VIEW" },
    Categories = new[]
    {
        "android.intent.category.DEFAULT",
        "android.intent.category.BROWSABLE",
    },
    DataScheme = "content",
    DataMimeTypes = new[] { "text/gbt", "application/gbt", "application/octet-stream" })]
public class GbtFileActivationActivity : FileActivationActivityBase
{
    // Gives the base class "gbt" as this activity's fallback extension.
    protected override string FallbackExtension => "gbt";
}
