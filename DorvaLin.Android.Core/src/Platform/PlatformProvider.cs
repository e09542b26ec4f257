using DorvaLin.Core.Base.Feature.DataProvider.Platforms;

namespace DorvaLin.Android.Core.Platform
{
    /// <summary>
    /// The running platform for feature rules: Android, with the device's OS version.
    /// </summary>
    public class PlatformProvider : IPlatformProvider
    {
        public DorvaLin.Core.Base.Feature.DataProvider.Platforms.Platform Platform { get; } =
            DorvaLin.Core.Base.Feature.DataProvider.Platforms.Platform.Android.V((int)global::Android.OS.Build.VERSION.SdkInt);
    }
}
