/*
 * Copies every entry of an Android restrictions bundle into an AppConfigData object, key by key,
 * keeping the raw untyped values.
 */
using Android.OS;
using Android.Runtime;
using DorvaLin.CrossApp.Core.Services.AppConfig;

namespace DorvaLin.Android.Core.Util
{
    public static class AppConfigDataConverter
    {
        public static AppConfigData FromBundle(Bundle restrictionsBundle)
        {
            // Null and empty bundles both yield null rather than an empty AppConfigData, so
            // callers must check for null.
            if (restrictionsBundle == null || restrictionsBundle.IsEmpty)
            {
                return null;
            }

            var result = new AppConfigData();

            foreach (var key in restrictionsBundle.KeySet())
            {
                result.SetObject(key, restrictionsBundle.Get(key));
            }

            return result;
        }
    }
}
