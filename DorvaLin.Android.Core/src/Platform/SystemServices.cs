/*
 * Launches, exports and shares files and links through Android intents. Files become content URIs
 * through the injected storage content provider and are wrapped in view, edit or send intents
 * started from AppActivity.Instance. A missing handler yields false instead of an exception.
 * Export asks the user for a target in the create-document picker, awaits the chosen URI and
 * copies the file's stream into it. MIME types come from the same provider and fall back to a
 * generic binary type.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Runtime;
using VelreRa.Storage;
using DorvaLin.Android.Core.Activities;
using DorvaLin.Core.DSL.ViewModel.Service;
using Stream = System.IO.Stream;
using StringComparison = System.StringComparison;
using Uri = Android.Net.Uri;

namespace DorvaLin.Android.Core.Platform
{
    public class SystemServices : SystemServicesBase
    {
        private Context ApplicationContext => Application.Context;

        /// <summary>
        /// File launches, exports and shares all dereference this provider for URIs or MIME types,
        /// so it has to be set before any of them run.
        /// </summary>
        public IStorageContentProvider DocumentArchiveProvider { get; set; }

        public SystemServices(IStorageContentProvider documentArchiveProvider)
        {
            DocumentArchiveProvider = documentArchiveProvider;
        }

        public override Task<bool> LaunchFileAsync(ICrossPlatformFile file, bool displayAppChooser = false, bool writable = false)
        {
            // Writable launches also grant write access to the URI; otherwise the receiving app
            // gets read access only.
            var activityFlags = writable ? ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission : ActivityFlags.GrantReadUriPermission;
            return Task.FromResult(LaunchFile(file, Intent.ActionView, activityFlags, displayAppChooser));
        }

        public override Task<bool> LaunchFileForEditingAsync(ICrossPlatformFile file, bool displayAppChooser = false)
        {
            return Task.FromResult(LaunchFile(file, Intent.ActionEdit, ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission, displayAppChooser));
        }

        private bool LaunchFile(ICrossPlatformFile file, string intentAction, ActivityFlags activityFlags, bool displayAppChooser)
        {
            var fileUri = CreateDocumentFileUri(file);
            var intent = CreateIntent(intentAction, fileUri, activityFlags);

            if (displayAppChooser)
            {
                // The chooser makes the user pick an app even when a default handler exists; a
                // null title leaves the wording to the system.
                intent = Intent.CreateChooser(intent, null);
            }

            return LaunchIntent(AppActivity.Instance, intent);
        }

        private Intent CreateIntent(string intentAction, Uri uri, ActivityFlags activityFlags)
        {
            var intent = new Intent(intentAction, uri);
            intent.SetFlags(activityFlags);
            return intent;
        }

        private bool LaunchIntent(Context context, Intent intent)
        {
            try
            {
                // If there is no current activity, nothing is started, but the method still
                // reports true.
                context?.StartActivity(intent);
                return true;
            }
            catch (ActivityNotFoundException)
            {
                // Only a missing handler is turned into false; any other exception reaches the
                // caller.
                return false;
            }
        }

        public override async Task<bool> ExportFileAsync(ICrossPlatformFile file, string filename = null)
        {
            // An explicit name such as "report.pdf" replaces file.Name as the suggestion shown in
            // the picker.
            string suggestedName = string.IsNullOrEmpty(filename) ? file.Name : filename;
            // The raw filename argument is passed on, so an empty one makes the MIME type follow
            // the file's own name.
            string mimeType = GuessMimeTypeForFileExport(file, filename);


            Intent intent = new Intent(Intent.ActionCreateDocument);
            intent.AddCategory(Intent.CategoryOpenable);
            intent.SetType(mimeType);
            intent.PutExtra(Intent.ExtraTitle, suggestedName);

            Uri targetFileUri;

            try
            {
                // Awaits the user's choice in the document picker. Cancelling gives no data URI
                // and returns false, as does any exception thrown while launching or awaiting.
                var result = await AppActivity.Instance.StartActivityForResultAsync(intent);
                targetFileUri = result?.Data;
                if (targetFileUri == null)
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }

            // The copy runs only once a target URI exists, and both streams are disposed when it
            // finishes.
            using (var sourceStream = await file.ReadStreamAsync())
            using (var targetStream = AppActivity.Instance.ContentResolver?.OpenOutputStream(targetFileUri))
            {
                await sourceStream.CopyToAsync(targetStream);
            }

            return true;
        }

        private string GuessMimeTypeForFileExport(ICrossPlatformFile file, string filename)
        {
            string contentType;
            // Example: for a file "a.txt" and filename "b.TXT", the extensions match ignoring
            // case, so the original file is used. With "b.pdf", a file named b.pdf in the same
            // folder is asked instead, so the type follows the new extension.
            if (string.IsNullOrEmpty(filename) || Path.GetExtension(file.Name).Equals(Path.GetExtension(filename), StringComparison.OrdinalIgnoreCase))
            {
                contentType = DocumentArchiveProvider.GuessMimeType(file);
            }
            else
            {
                var renamedFile = file.Folder.GetFile(filename);
                contentType = DocumentArchiveProvider.GuessMimeType(renamedFile);
            }

            if (!string.IsNullOrEmpty(contentType))
            {
                return contentType;
            }

            // Used when the provider returns null or an empty type.
            return "application/octet-stream";
        }

        /// <summary>
        /// Offers the file to other apps through the system share sheet; the filename is the title
        /// shown with it.
        /// </summary>
        public override Task ShareFileAsync(ICrossPlatformFile file, string filename = null)
        {
            // No data URI is set because the file travels in the stream extra; the read grant lets
            // the receiving app open it.
            var intent = CreateIntent(Intent.ActionSend, null, ActivityFlags.GrantReadUriPermission);
            // Passing null means the MIME type always comes from the file's own name, even when a
            // different title is given.
            intent.SetType(GuessMimeTypeForFileExport(file, null));
            intent.PutExtra(Intent.ExtraStream, CreateDocumentFileUri(file));
            intent.PutExtra(Intent.ExtraTitle, string.IsNullOrEmpty(filename) ? file.Name : filename);

            // The launch result is ignored, and the task completes at once without waiting for the
            // user.
            LaunchIntent(AppActivity.Instance, Intent.CreateChooser(intent, string.IsNullOrEmpty(filename) ? file.Name : filename));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Offers the link as plain text through the system share sheet.
        /// </summary>
        public override Task ShareUriAsync(System.Uri uri)
        {
            var intent = new Intent(Intent.ActionSend);
            intent.SetType("text/plain");
            intent.PutExtra(Intent.ExtraText, uri.AbsoluteUri);

            LaunchIntent(AppActivity.Instance, Intent.CreateChooser(intent, (string)null));
            return Task.CompletedTask;
        }

        protected override void PlatformOpenUri(System.Uri uri)
        {
            Intent intent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(uri.AbsoluteUri));
            // NewTask is required here because the activity is started from the application
            // context rather than from an activity.
            intent.SetFlags(ActivityFlags.NewTask);

            ApplicationContext.StartActivity(intent);
        }

        private global::Android.Net.Uri CreateDocumentFileUri(ICrossPlatformFile file)
        {
            return DocumentArchiveProvider.CreateUri(file);
        }
    }
}
