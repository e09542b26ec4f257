// Stand-in for the Android host API: androidx.browser custom tabs (the Xamarin helpers CustomTabsActivityManager and
// CustomTabsHelper with them) and android.content.ComponentName. No browser with a custom tabs service runs on the
// host: binding the service fails, so callers open links with a plain ACTION_VIEW intent.
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    [Register("android/content/ComponentName", DoNotGenerateAcw = true)]
    public sealed class ComponentName : Java.Lang.Object, Java.Lang.IComparable
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public string PackageName { get; }

        public string ClassName { get; }

        public int CompareTo(Java.Lang.Object another)
        {
            var other = (ComponentName)another;
            int byPackage = string.CompareOrdinal(PackageName, other.PackageName);
            return byPackage != 0 ? byPackage : string.CompareOrdinal(ClassName, other.ClassName);
        }
    }
}

namespace AndroidX.Browser.CustomTabs
{
    [Register("androidx/browser/customtabs/CustomTabsClient", DoNotGenerateAcw = true)]
    public class CustomTabsClient : Java.Lang.Object
    {
        internal CustomTabsClient()
        {
        }
    }

    [Register("androidx/browser/customtabs/CustomTabsSession", DoNotGenerateAcw = true)]
    public sealed class CustomTabsSession : Java.Lang.Object
    {
        internal CustomTabsSession()
        {
        }
    }

    public class CustomTabsActivityManager
    {
        public CustomTabsActivityManager(global::Android.App.Activity parentActivity)
        {
            ParentActivity = parentActivity;
        }

        public global::Android.App.Activity ParentActivity { get; }

        public CustomTabsSession Session { get; private set; }

        public event Action<int, Bundle> NavigationEvent;

        public event Action<ComponentName, CustomTabsClient> CustomTabsServiceConnected;

        // No custom tabs service on the host.
        public bool BindService()
        {
            return false;
        }
    }

    [Register("androidx/browser/customtabs/CustomTabsIntent", DoNotGenerateAcw = true)]
    public sealed class CustomTabsIntent : Java.Lang.Object
    {
        CustomTabsIntent(Intent intent)
        {
            Intent = intent;
        }

        public Intent Intent { get; }

        public void LaunchUrl(Context context, Android.Net.Uri url)
        {
            Intent.Data = url;
            context.StartActivity(Intent);
        }

        [Register("androidx/browser/customtabs/CustomTabsIntent$Builder", DoNotGenerateAcw = true)]
        public sealed class Builder : Java.Lang.Object
        {
            readonly Intent _intent = new Intent(Intent.ActionView);

            public Builder(CustomTabsSession session)
            {
            }

            public Builder SetShowTitle(bool showTitle)
            {
                _intent.PutExtra("android.support.customtabs.extra.TITLE_VISIBILITY", showTitle ? 1 : 0);
                return this;
            }

            public CustomTabsIntent Build()
            {
                return new CustomTabsIntent(_intent);
            }
        }
    }

    public static class CustomTabsHelper
    {
        // The keep-alive service that a browser would bind to stay in memory: none on the host.
        public static void AddKeepAliveExtra(Context context, Intent intent)
        {
        }
    }
}
