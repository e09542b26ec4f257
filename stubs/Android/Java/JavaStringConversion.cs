// Stand-in for the Android host API: a .NET string used where a java.lang.Object is wanted (View.Tag = "...") becomes a
// java.lang.String, as in Xamarin.Android.
namespace Java.Lang
{
    public partial class Object
    {
        public static implicit operator Object(string value) => value == null ? null : new String(value);
    }
}
