// Stand-in for the Android host API: android.os.PersistableBundle and the Activity.onCreate form that takes one (as in
// Android, it goes on to onCreate(Bundle)). The host keeps no activity state across reboots, so no persistent state is
// ever handed over.
using Android.Runtime;

namespace Android.OS
{
    [Register("android/os/PersistableBundle", DoNotGenerateAcw = true)]
    public sealed class PersistableBundle : Java.Lang.Object
    {
    }
}

namespace Android.App
{
    public partial class Activity
    {
        public virtual void OnCreate(Android.OS.Bundle savedInstanceState, Android.OS.PersistableBundle persistentState)
        {
            OnCreate(savedInstanceState);
        }
    }
}
