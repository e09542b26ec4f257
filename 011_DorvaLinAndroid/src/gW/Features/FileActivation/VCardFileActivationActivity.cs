/*
 * Opens vCard files through the standard VIEW action or the app's own OPENFILE action, with both
 * accepted by each filter. The file-scheme filter also requires a .vcf path. The content-scheme
 * filter relies only on the vCard MIME types, because content URIs have no matchable file path.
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
    new[] { "android.intent.action.VIEW", "example.genesisworld.dorvalin.x8.OPENFILE" },
    Categories = new[]
    {
        "android.intent.category.DEFAULT",
        "android.intent.category.BROWSABLE",
    },
    DataScheme = "file",
    DataMimeTypes = new[] { "text/x-vcard", "text/vcard" },
    DataPathPattern = ".*\\.vcf")]
[IntentFilter(
    new[] { "android.intent.action.VIEW", "example.genesisworld.dorvalin.x8.OPENFILE" },
    Categories = new[]
    {
        "android.intent.category.DEFAULT",
        "android.intent.category.BROWSABLE",
    },
    DataScheme = "content",
    DataMimeTypes = new[] { "text/x-vcard", "text/vcard" })]
public class VCardFileActivationActivity : FileActivationActivityBase
{
    // Gives the base class "vcf" as this activity's fallback extension.
    protected override string FallbackExtension => "vcf";
}
