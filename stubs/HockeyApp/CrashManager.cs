// Stand-in for the HockeyApp Android SDK's crash manager: registering keeps the app's crash settings and finds the
// crash reports (*.stacktrace) left in the app's files folder. No HockeyApp service exists any more, so nothing is
// sent: the reports stay where they are.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;

namespace HockeyApp.Android
{
    public abstract class CrashManagerListener
    {
        public virtual bool ShouldAutoUploadCrashes() => false;
    }

    public static class CrashManager
    {
        public static string Url { get; private set; }

        public static string AppId { get; private set; }

        public static CrashManagerListener Listener { get; private set; }

        // The crash reports found at the last registration.
        public static IReadOnlyList<string> PendingReports { get; private set; } = Array.Empty<string>();

        public static void Register(Context context, string url, string appIdentifier, CrashManagerListener listener)
        {
            Url = url;
            AppId = appIdentifier;
            Listener = listener;
            var folder = context?.FilesDir?.AbsolutePath;
            PendingReports = folder != null && Directory.Exists(folder)
                ? Directory.GetFiles(folder, "*.stacktrace").ToList()
                : new List<string>();
        }
    }
}
