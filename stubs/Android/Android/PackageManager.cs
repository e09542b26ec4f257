// Stand-in for the Android host API: android.content.pm (PackageManager, PackageInfo, ApplicationInfo) for the one app the host runs; a desktop process has no Android permission model and no device features but the camera and the phone that the host plays.
using System;
using Android.Runtime;

namespace Android.Content.PM
{
    [Flags]
    public enum PackageInfoFlags
    {
        MetaData = 128,
    }

    [Register("android/content/pm/ApplicationInfo", DoNotGenerateAcw = true)]
    public class ApplicationInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }

        public int Theme { get; set; }

        public Android.OS.Bundle MetaData { get; set; } = new Android.OS.Bundle();

        public string LoadLabel(PackageManager pm) => pm.GetApplicationLabel(this);
    }

    [Register("android/content/pm/PackageInfo", DoNotGenerateAcw = true)]
    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }

        public string VersionName { get; set; }

        public ApplicationInfo ApplicationInfo { get; set; }
    }

    [Register("android/content/pm/PackageManager", DoNotGenerateAcw = true)]
    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureCamera = "android.hardware.camera";
        public const string FeatureCameraAny = "android.hardware.camera.any";
        public const string FeatureLocation = "android.hardware.location";
        public const string FeatureTelephony = "android.hardware.telephony";

        // The package of the running program, versioned like its entry assembly.
        public virtual PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var version = System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version;
            return new PackageInfo
            {
                PackageName = packageName,
                VersionName = version?.ToString(3),
                ApplicationInfo = new ApplicationInfo { PackageName = packageName },
            };
        }

        public virtual string GetApplicationLabel(ApplicationInfo info)
        {
            return info.PackageName;
        }

        // The device's features are a camera, whose picture is the file the host picks, and a phone, whose dialer is one of the
        // other apps the host plays (Android.App.OtherApps).
        public virtual bool HasSystemFeature(string name)
        {
            return name == FeatureCamera || name == FeatureCameraAny || name == FeatureTelephony;
        }

        // The program already holds whatever its user account allows.
        public virtual Permission CheckPermission(string permName, string packageName)
        {
            return Permission.Granted;
        }
    }
}

namespace Android.Views
{
    [Register("android/view/ContextThemeWrapper", DoNotGenerateAcw = true)]
    public class ContextThemeWrapper : Android.Content.ContextWrapper
    {
        Android.Content.Res.Resources.Theme _theme;

        public ContextThemeWrapper()
            : base((Android.Content.Context)null)
        {
        }

        public ContextThemeWrapper(Android.Content.Context @base, int themeResId)
            : base(@base)
        {
            _themeResId = themeResId;
        }

        protected ContextThemeWrapper(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        int _themeResId;

        public override Android.Content.Res.Resources.Theme Theme => _theme ?? (_theme = Resources.NewTheme());
    }
}

namespace Android.Runtime
{
    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception e)
        {
            Exception = e;
        }

        public Exception Exception { get; }

        public bool Handled { get; set; }
    }

    public static partial class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

    }
}
