// Stand-in for the Android host API: the device's other apps, which the host plays. An activity intent that names no
// component of the app goes to the host (Started: a browser, a viewer, a dialer...); the camera app, the photo picker
// and the file chooser answer a request for a result with the file that the host set (Picked), once, and as cancelled
// without one. The device has a camera (PackageManager), whose picture is that file.
using System;
using System.IO;
using System.Threading;
using Android.Content;

namespace Android.App
{
    public static class OtherApps
    {
        static string _picked;

        /// <summary>The host's part: gets each intent that no component of the app takes; false where no app takes it.</summary>
        public static Func<Intent, bool> Started { get; set; }

        /// <summary>The file that the next camera shot, photo pick, file pick or scan returns (once), or null.</summary>
        public static string Picked
        {
            get => Volatile.Read(ref _picked);
            set => Volatile.Write(ref _picked, value);
        }

        /// <summary>The picked file, which is then used up.</summary>
        public static string TakePicked() => Interlocked.Exchange(ref _picked, null);

        // The answer of the camera app (it writes the picture into the app's output URI), the photo picker or the file
        // chooser or the document picker's save place (the file's URI): true for those intents, with no data where nothing was picked.
        internal static bool Answers(Intent intent, out Intent data)
        {
            data = null;
            var action = intent.Action == Intent.ActionChooser ? (intent.GetParcelableExtra(Intent.ExtraIntent) as Intent)?.Action : intent.Action;
            if (action != Android.Provider.MediaStore.ActionImageCapture && action != Intent.ActionGetContent && action != Intent.ActionOpenDocument && action != Intent.ActionCreateDocument)
            {
                return false;
            }
            var picked = TakePicked();
            if (picked == null)
            {
                return true;
            }
            var file = Android.Net.Uri.Parse(new Uri(picked).AbsoluteUri);
            if (action == Android.Provider.MediaStore.ActionImageCapture)
            {
                using var output = Application.Context.ContentResolver.OpenOutputStream((Android.Net.Uri)intent.GetParcelableExtra(Android.Provider.MediaStore.ExtraOutput));
                using var input = File.OpenRead(picked);
                input.CopyTo(output);
            }
            data = new Intent().SetData(file);
            return true;
        }
    }
}
