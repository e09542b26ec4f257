/*
 * Android side of the crash reporting set up by HockeyAppCrashHandlerBase. It supplies the app
 * label and data folder, registers the HockeyApp CrashManager with a version-specific server URL,
 * and decides which files count as crash reports. CrashListener makes the SDK upload crashes
 * without asking.
 */
using System;
using System.Linq;
using Android.App;
using VelreRa.Storage;
using HockeyApp.Android;
using DorvaLin.CrossApp.Core.Services.CrashReporting;
using DorvaLin.Core.Base.Feature.DataProvider.BuildTypes;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Storage;
using DorvaLin.Core.Framework.Layout.Dialog;

namespace DorvaLin.Android.Core.Platform
{
    public sealed class HockeyAppCrashHandler : HockeyAppCrashHandlerBase
    {
        static CrashListener _listener;

        protected override ICrossPlatformFolder HockeyAppFolder => StorageProvider.DataFolder;

        protected override string AppName
        {
            get
            {
                // Reads the label from whichever activity is current when the property is
                // evaluated.
                var currentActivity = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;
                var appName = currentActivity.PackageManager.GetApplicationLabel(currentActivity.ApplicationInfo);
                
                return appName;
            }
        }

        public HockeyAppCrashHandler(IDialogManager dialogManager, IValueStorage valueStorage, IAppInfoProvider appInfoProvider, IStorageProvider storageProvider, IBuildTypeProvider buildTypeProvider)
            : base(dialogManager, valueStorage, appInfoProvider, storageProvider, buildTypeProvider)
        {
        }

        protected override void StartHockeyApp()
        {
            _listener = new CrashListener();

            // Example: a CurrentVersion of 1.2 gives HockeyServerUrl followed by /Android/1.2/.
            var url = HockeyServerUrl + "/Android/" + CurrentVersion + "/";

            CrashManager.Register(global::Android.App.Application.Context, url, "HOCKEYAPP_APP_ID", _listener);
        }

        protected override bool IsValidCrashReport(string fullFileName)
        {
            // A valid name has a GUID before its first dot and stacktrace after its last. A GUID
            // followed by .stacktrace passes, a bare GUID fails the length check, and
            // report.stacktrace fails the GUID parse; parts between the first and last are not
            // checked.
            var fileParts = fullFileName.Split('.');

            if (fileParts.Length < 2)
            {
                return false;
            }

            if (!Guid.TryParse(fileParts.First(), out _))
            {
                return false;
            }

            if (fileParts.Last() != "stacktrace")
            {
                return false;
            }

            return true;
        }
    }

    sealed class CrashListener : CrashManagerListener
    {
        public override bool ShouldAutoUploadCrashes()
        {
            return true;
        }
    }
}
