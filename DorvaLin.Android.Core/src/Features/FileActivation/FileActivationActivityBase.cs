/*
 * Base activity for files handed to the app by other apps. PrepareActivationAsync finds the
 * content URI in the intent data or the EXTRA_STREAM extra, and imports the content through
 * IActivationService under a derived filename. It stores the imported path in a field.
 * ExecuteActivation then opens that path, in upload mode for ACTION_SEND and open mode otherwise.
 * Preparation must therefore finish first; if nothing was imported, execution does nothing.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.Provider;
using Android.Webkit;
using DorvaLin.Android.Core.Activities;
using DorvaLin.CrossApp.Core.Services.Activation;
using DorvaLin.Core.DSL.ViewModel.Features.FileActivation;
using LorleRix.DomainEntity;
using Uri = Android.Net.Uri;

namespace DorvaLin.Android.Core.Features.FileActivation
{
    public abstract class FileActivationActivityBase : ActivationActivityBase
    {
        private string _importedFilePath;
        
        /// <summary>
        /// Subclasses may force an extension; when this is null, the extension is taken from the
        /// content's MIME type.
        /// </summary>
        protected virtual string FallbackExtension => null;

        protected override async Task PrepareActivationAsync(IActivationService activationService, Intent intent)
        {
            // View intents carry the URI in Data, while send intents carry it in the EXTRA_STREAM
            // extra.
            var contentUri = intent.Data ?? intent.GetParcelableExtra(Intent.ExtraStream) as Uri;
            if (contentUri == null)
            {
                return;
            }
            
            using (var stream = ContentResolver?.OpenInputStream(contentUri))
            {
                if (stream != null)
                {
                    _importedFilePath = await activationService.ImportFileAsync(GetFilename(contentUri), stream);
                }
            }
        }

        protected override void ExecuteActivation(IActivationService activationService, Intent intent)
        {
            if (string.IsNullOrEmpty(_importedFilePath))
            {
                return;
            }

            var openingIntent = intent.Action == Intent.ActionSend ? FileOpeningIntent.Upload : FileOpeningIntent.Open;
            activationService.OpenFile(_importedFilePath, openingIntent);
        }

        /// <summary>
        /// The name comes from the provider's display name, else the last URI path segment, else a
        /// generated value. The extension is then replaced when it differs from the expected one.
        /// For example, "scan" with MIME application/pdf becomes "scan.pdf", while "report.PDF" is
        /// kept because the comparison ignores case.
        /// </summary>
        private string GetFilename(Uri uri)
        {
            var filename = GetDisplayName(uri);
            if (string.IsNullOrEmpty(filename))
            {
                filename = Path.GetFileName(uri.Path);
            }
            
            if (string.IsNullOrEmpty(filename))
            {
                filename = (string)GUID.Generate();
            }
            
            var extension = Path.GetExtension(filename);
            
            // Path.GetExtension includes the leading dot, which is stripped so it can be compared
            // with the dot-less expected extension.
            if (extension.StartsWith('.'))
            {
                extension = extension[1..];
            }
            
            var goodExtension = FallbackExtension ?? GetDefaultExtension(uri);
            if (!string.IsNullOrEmpty(goodExtension) && !string.Equals(extension, goodExtension, StringComparison.OrdinalIgnoreCase))
            {
                // ChangeExtension replaces the last extension or appends one if there is none.
                filename = Path.ChangeExtension(filename, goodExtension);
            }

            return filename;
        }
        
        private string GetDisplayName(Uri contentUri)
        {
            var projection = new[] { IOpenableColumns.DisplayName };

            // The cursor is closed in the finally; a query with no rows or no resolver yields
            // null.
            var cursor = ContentResolver?.Query(contentUri, projection, null, null, null);
            if (cursor != null)
            {
                try
                {
                    if (cursor.MoveToFirst())
                    {
                        return cursor.GetString(0);
                    }
                }
                finally
                {
                    cursor.Close();
                }
            }

            return null;
        }

        private string GetDefaultExtension(Uri contentUri)
        {
            return MimeTypeMap.Singleton?.GetExtensionFromMimeType(ContentResolver.GetType(contentUri));
        }
    }
}
