// Stand-in for the Android host API: android.content.RestrictionsManager. The app's managed configuration, which an MDM
// sets on a device, is given by the host's data folder: app_restrictions.xml in the app's folder, in the form of shared
// preferences (<map><string name="KEY">VALUE</string>...</map>); without the file there are none.
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    [Register("android/content/RestrictionsManager", DoNotGenerateAcw = true)]
    public sealed class RestrictionsManager : Java.Lang.Object
    {
        readonly string _path;

        internal RestrictionsManager(string path)
        {
            _path = path;
        }

        public Bundle ApplicationRestrictions
        {
            get
            {
                var restrictions = new Bundle();
                foreach (var entry in new SharedPreferences(_path).All)
                {
                    switch (entry.Value)
                    {
                        case bool flag:
                            restrictions.PutBoolean(entry.Key, flag);
                            break;
                        case int number:
                            restrictions.PutInt(entry.Key, number);
                            break;
                        default:
                            restrictions.PutString(entry.Key, entry.Value.ToString());
                            break;
                    }
                }
                return restrictions;
            }
        }
    }
}
