/*
 * Bundles a language code with date and number format data and hands them out by requested type
 * through GetFormat. FromCultureInfo fills it from a CultureInfo using the two-letter ISO language
 * name, while the constructor stores the given objects as they are, unchecked.
 */
using System;
using System.Globalization;

namespace DorvaLin.Core.Base.Interface.DeviceInfo
{
    /// <summary>
    /// The device's language with the date and number formats it uses; hands these out as format
    /// provider.
    /// </summary>
    public class DeviceCulture : IDeviceCulture
    {
        public DeviceCulture(string languageCode, DateTimeFormatInfo dateTimeFormat, NumberFormatInfo numberFormat)
        {
            LanguageCode = languageCode;
            DateTimeFormat = dateTimeFormat;
            NumberFormat = numberFormat;
        }

        public static DeviceCulture FromCultureInfo(CultureInfo cultureInfo)
        {
            return new DeviceCulture(cultureInfo.TwoLetterISOLanguageName, cultureInfo.DateTimeFormat, cultureInfo.NumberFormat);
        }

        public string LanguageCode { get; }

        public DateTimeFormatInfo DateTimeFormat { get; }

        public NumberFormatInfo NumberFormat { get; }

        /// <summary>
        /// Only the two exact format types match; any other type, or null, yields null.
        /// </summary>
        public object GetFormat(Type formatType)
        {
            if (formatType == typeof(DateTimeFormatInfo))
            {
                return DateTimeFormat;
            }

            if (formatType == typeof(NumberFormatInfo))
            {
                return NumberFormat;
            }

            return null;
        }
    }
}
