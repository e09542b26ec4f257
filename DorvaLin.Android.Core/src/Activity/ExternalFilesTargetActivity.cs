/*
 * Receives files shared to the app through a send intent of any MIME type. The cached copy is
 * named after the shared file by the base class's lookup, with a fixed fallback name.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Views;

namespace DorvaLin.Android.Core.Activity
{
    [Activity(
        NoHistory = true,
        LaunchMode = LaunchMode.SingleTask,
        WindowSoftInputMode = SoftInput.StateHidden
    )]
    [IntentFilter(new[] { Intent.ActionSend },
        DataMimeTypes = new[] { "*/*" },
        Categories = new[]
        {
            Intent.CategoryDefault,
            Intent.CategoryBrowsable
        },
        DataPathPattern = ".*\\.*"
    )]
    public class ExternalFilesTargetActivity : FileOpeningActivity
    {
        protected override string GenerateTemporaryFileName(Uri uri)
        {
            return GetFileName(uri);
        }
    }
}
