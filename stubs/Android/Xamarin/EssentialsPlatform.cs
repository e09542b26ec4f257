// Stand-in for the Android-only part of Xamarin.Essentials (Xamarin.Essentials.Platform), which the served
// netstandard build of the package lacks: Init keeps the application the app hands over.
namespace Xamarin.Essentials
{
    public static class Platform
    {
        static global::Android.App.Application _application;

        public static void Init(global::Android.App.Application application)
        {
            _application = application;
        }
    }
}
