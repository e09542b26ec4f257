/*
 * Lets the user pick one file of any type through the system chooser and wraps it as a PickedFile
 * for the shared file-picking base. PickFileAsync first needs storage permission, then starts a
 * GET_CONTENT activity through AppActivity and reads the content URI that comes back.
 * GetDisplayName supplies the file name. The file's content is not read here: the returned
 * delegate opens a stream from the content resolver only when it is invoked.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Provider;
using VelreRa.Storage;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using DorvaLin.Android.Core.Activities;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.ViewModel.Service.FilePicking;
using DorvaLin.Core.DSL.ViewModel.Service.MediaPicking;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Storage.Files;
using Uri = Android.Net.Uri;

namespace DorvaLin.Android.Core.Platform
{
    public class FilePicker : FilePickerBase
    {
        public FilePicker(IPopupViewModelFactory popupViewModelFactory, IMediaPicker mediaPicker, IWindowManager windowManager, IStorageProvider storageProvider, IStorageItemRepository storageItemRepository, IDialogManager dialogManager, ISession session, ISettings settings)
            : base(popupViewModelFactory, mediaPicker, windowManager, storageProvider, storageItemRepository, dialogManager, session, settings)
        {
        }

        protected override async Task<PickedFile> PickFileAsync()
        {
            // A denied or otherwise non-granted permission ends the pick with null before any
            // activity starts.
            if (await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>() != PermissionStatus.Granted)
            {
                return null;
            }

            var fileIntent = new Intent(Intent.ActionGetContent);
            fileIntent.SetType("*/*");
            fileIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
            // CategoryOpenable limits results to URIs that OpenInputStream can open, which
            // PickContent relies on; ExtraAllowMultiple false asks for a single item.
            fileIntent.AddCategory(Intent.CategoryOpenable);
            fileIntent.PutExtra(Intent.ExtraAllowMultiple, false);
            var intent = Intent.CreateChooser(fileIntent, Strings.DialogOverflowMenuTitle);

            var data = await AppActivity.Instance.StartActivityForResultAsync(intent);

            if (data != null)
            {
                // The selection may arrive in Data or as the first ClipData item; a ClipData with
                // zero items, or with a null first item, yields no URI, and the pick returns null.
                var uri = data.ClipData == null ? data.Data : data.ClipData.ItemCount > 0 ? data.ClipData.GetItemAt(0)?.Uri : null;

                var contentResolver = AppActivity.Instance.ContentResolver;
                
                if (uri != null && contentResolver != null)
                {
                    var fileName = GetDisplayName(contentResolver, uri);
                    var mimeType = contentResolver.GetType(uri);
                    var externalFile = StorageProvider.GetExternalFile(uri.ToString(), new ContentType(mimeType));
                    
                    // Each call opens a fresh input stream from the resolver; Task.FromResult only
                    // wraps that synchronous open.
                    Task<Stream> PickContent() => Task.FromResult(contentResolver.OpenInputStream(uri));
                    
                    return new PickedFile(externalFile, fileName, PickContent);
                }
            }

            return null;
        }

        /// <summary>
        /// Queries only the display-name column and reads the first row. With no cursor or no rows
        /// it falls back to the URI's last path segment, and the finally block closes any cursor it
        /// opened.
        /// </summary>
        private string GetDisplayName(ContentResolver contentResolver, Uri uri)
        {
            string[] projection = {
                IOpenableColumns.DisplayName
            };

            var metaCursor = contentResolver.Query(uri, projection, null, null, null);

            if (metaCursor != null)
            {
                try
                {
                    if (metaCursor.MoveToFirst())
                    {
                        return metaCursor.GetString(0);
                    }
                }
                finally
                {
                    metaCursor.Close();
                }
            }

            return uri.LastPathSegment;
        }
    }
}
