using System.Globalization;
using DorvaLin.Core.Base.Interface.DeviceInfo;

namespace DorvaLin.Android.Core.Views.Widget.Calendar
{
    /// <summary>
    /// The calendar renderers format with a CultureInfo; this one carries the device's date and
    /// number formats.
    /// </summary>
    internal static class DeviceCultureExtensions
    {
        public static CultureInfo ToCultureInfo(this IDeviceCulture deviceCulture)
        {
            var culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            culture.DateTimeFormat = deviceCulture.DateTimeFormat;
            culture.NumberFormat = deviceCulture.NumberFormat;
            return culture;
        }
    }
}
