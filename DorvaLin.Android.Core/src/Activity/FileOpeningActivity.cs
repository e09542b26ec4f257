using System;
using System.IO;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Webkit;
using AndroidX.Core.App;
using VelreRa.Extensions;
using VelreRa.Storage;
using Newtonsoft.Json;
using DorvaLin.Android.Core.Views;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Setting.Value;
using DorvaLin.Core.DSL.ViewModel.Service.FileOpening;
using DorvaLin.Core.Storage.LocalFileStorage;
using DialogClickEventArgs = Android.Content.DialogClickEventArgs;
using Path = System.IO.Path;
using Uri = Android.Net.Uri;

namespace DorvaLin.Android.Core.Activity
{
    public abstract class FileOpeningActivity : ApplicationOpeningActivityBase
    {
        /// <summary>
        /// Intent extra key; when the extra is present, its value is read as JSON into
        /// FileOpeningParameters.
        /// </summary>
        public const string ParametersKey = "parameters";

        /// <summary>
        /// Request code that OnRequestPermissionsResult matches to recognise this activity's
        /// storage request.
        /// </summary>
        const int ACTIVATE_READ_EXTERNAL_STORAGE = 2;
        /// <summary>
        /// Last fallback name, used when neither the provider's display name nor the URI path gives
        /// a usable name.
        /// </summary>
        const string FILE_NAME = "UnknownFile";


        /// <summary>
        /// Gives the name for the cached copy of a non-file URI; only CopyFileToCache calls it.
        /// </summary>
        protected abstract string GenerateTemporaryFileName(Uri uri);

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            if (Intent == null)
            {
                return;
            }

            var intentUri = GetIntentUri();
            if (intentUri == null)
            {
                return;
            }

            if (NeedToAskPermission(intentUri))
            {
                RequestPermission();
            }
            else
            {
                // StartAppWithFile stores the file before it calls StartNextActivity.
                StartAppWithFile(intentUri).Forget();
            }
        }

        async Task StartAppWithFile(Uri intentUri)
        {
            await StorePendingFile(IOC.Resolve<IFileOpeningService>(), intentUri);
            StartNextActivity();
        }

        bool NeedToAskPermission(Uri intentUri)
        {
            return (int)Build.VERSION.SdkInt >= 23 && IsFile(intentUri) && !UserHasPermission();
        }

        void RequestPermission()
        {
            ActivityCompat.RequestPermissions(this, new[] { Manifest.Permission.ReadExternalStorage }, ACTIVATE_READ_EXTERNAL_STORAGE);
        }

        async Task StorePendingFile(IFileOpeningService fileOpeningService, Uri intentUri)
        {
            try
            {
                string filePath;

                // 3rd party apps, like plugins in email clients (k-9, Outlook 365 Preview), copy the file into their app's cache.
                // So we can read the file, but cannot store it ourselves.
                // google document provider creates a file:// uri pointing to an existing file.
                if (IsFile(intentUri))
                {
                    filePath = intentUri.Path;
                }
                else
                {
                    filePath = await CopyFileToCache(intentUri);
                }

                fileOpeningService.StorePendingFile(filePath, GetFileOpeningParameters());
            }
            catch (Exception)
            {
                fileOpeningService.StoreFileOpeningError();
            }
        }

        bool UserHasPermission()
        {
            // Either the read or the write storage permission is accepted.
            return ApplicationContext.PackageManager.CheckPermission(Manifest.Permission.ReadExternalStorage, ApplicationContext.PackageName) == Permission.Granted ||
                   ApplicationContext.PackageManager.CheckPermission(Manifest.Permission.WriteExternalStorage, ApplicationContext.PackageName) == Permission.Granted;
        }

        Uri GetIntentUri()
        {
            // Intent.Data is preferred; a share intent carries its URI in the stream extra
            // instead. The result is null when neither is present or the extra is not a Uri.
            return Intent?.Data ?? Intent?.GetParcelableExtra(Intent.ExtraStream) as Uri;
        }

        FileOpeningParameters GetFileOpeningParameters()
        {
            FileOpeningParameters fileOpeningParameters;

            if (Intent.HasExtra(ParametersKey))
            {
                fileOpeningParameters = JsonConvert.DeserializeObject<FileOpeningParameters>(Intent.GetStringExtra(ParametersKey));
            }
            else
            {
                fileOpeningParameters = new FileOpeningParameters();
            }

            // The opening intent is always set from the action, whatever the JSON held: a send
            // action maps to Share and any other action to View.
            fileOpeningParameters.Intent = Intent.Action == Intent.ActionSend ? FileOpeningParameters.OpeningIntent.Share : FileOpeningParameters.OpeningIntent.View;

            return fileOpeningParameters;
        }

        async Task<string> CopyFileToCache(Uri uri)
        {
            var fileName = GenerateTemporaryFileName(uri);

            // The input stream is disposed only after the awaited write has finished.
            using (var intentData = ContentResolver.OpenInputStream(uri))
            {
                var importFolder = IOC.Resolve<IStorageItemRepository>().StartupImportFolder;
                var targetFile = importFolder.GetFile(fileName);
                await targetFile.WriteStreamAsync(intentData);
                return targetFile.Path;
            }
        }

        protected string GetFileName(Uri uri)
        {
            // Tries the provider's display name first, then the URI path, then FILE_NAME, and cuts
            // each candidate down to its last segment; for example, a display name of
            // "docs/report.pdf" becomes "report.pdf".
            string fileName = ToPlainFileName(QueryMediaStoreForFileName(uri));
            if (!string.IsNullOrEmpty(fileName))
            {
                return fileName;
            }

            fileName = GetFileNameFromUri(uri);
            if (!string.IsNullOrEmpty(fileName))
            {
                return fileName;
            }

            return FILE_NAME;
        }

        static string ToPlainFileName(string name)
        {
            var fileName = Path.GetFileName(name);
            // Rejects "." and "..", so the name cannot point at the import folder itself or its
            // parent; a null input stays null.
            return fileName == "." || fileName == ".." ? null : fileName;
        }

        string GetFileNameFromUri(Uri uri)
        {
            var fileName = ToPlainFileName(uri.Path);
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }

            if (IsFileExtensionInUriPath(uri))
            {
                return fileName;
            }

            // When the path has no extension, one is taken from the resolver's MIME type; for
            // example, a path ending in "1234" with type "image/png" becomes "1234.png".
            var fileExtension = GetFileExtensionFromUri(uri);
            if (!string.IsNullOrEmpty(fileExtension))
            {
                fileName = $"{fileName}.{fileExtension}";
            }

            return fileName;
        }

        static bool IsFileExtensionInUriPath(Uri uri)
        {
            return Path.HasExtension(uri.Path);
        }

        string GetFileExtensionFromUri(Uri intentUri)
        {
            return MimeTypeMap.Singleton.GetExtensionFromMimeType(ContentResolver.GetType(intentUri));
        }

        bool IsFile(Uri intentUri)
        {
            return intentUri != null && intentUri.ToString().StartsWith("file://", StringComparison.OrdinalIgnoreCase);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            if (requestCode != ACTIVATE_READ_EXTERNAL_STORAGE)
            {
                // Any other request code returns here without calling the base method.
                return;
            }

            if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
            {
                StartNextActivity();
                StorePendingFile(IOC.Resolve<IFileOpeningService>(), GetIntentUri()).Forget();
            }
            else
            {
                HandleDenyReadExternalStoragePermission();
            }
        }

        void HandleDenyReadExternalStoragePermission()
        {
            string title = Strings.ErrorTitle;
            string message = Strings.OpenPendingFileGeneralErrorText;

            var builder = new AlertDialog.Builder(this);
            builder.SetTitle(title);
            builder.SetMessage(message);

            builder.SetPositiveButton(Strings.DialogOkButtonText, PressOkButton);

            AlertDialog alert = builder.Create();
            // Tapping outside does not dismiss the dialog, and its OK button finishes the
            // activity.
            alert.SetCanceledOnTouchOutside(false);
            alert.Show();
        }

        void PressOkButton(object sender, DialogClickEventArgs e)
        {
            Finish();
        }

        string QueryMediaStoreForFileName(Uri intentUri)
        {
            ICursor cursor = null;

            try
            {
                cursor = ContentResolver.Query(intentUri, new[] { IOpenableColumns.DisplayName }, null, null, null);
                // An exception, for example from a null cursor, is caught and returns null, so
                // GetFileName falls back to the URI path.
                cursor.MoveToFirst();

                int fileNameColumnId = cursor.GetColumnIndex(IOpenableColumns.DisplayName);

                return fileNameColumnId >= 0 ? cursor.GetString(fileNameColumnId) : null;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                // Closes the cursor on every path, including the return inside the catch.
                cursor?.Close();
            }
        }
    }
}
