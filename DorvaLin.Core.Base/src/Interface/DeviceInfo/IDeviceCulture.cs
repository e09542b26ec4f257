using System;
using System.Globalization;

namespace DorvaLin.Core.Base.Interface.DeviceInfo
{
    /// <summary>
    /// Being an IFormatProvider, it can be passed straight to string formatting calls.
    /// </summary>
    public interface IDeviceCulture : IFormatProvider
    {
        /// <summary>
        /// The language code in ISO 639-1 alpha-2 lower-case
        /// </summary>
        string LanguageCode { get; }

        /// <summary>
        /// Gets the date time format information.
        /// </summary>
        DateTimeFormatInfo DateTimeFormat { get; }

        /// <summary>
        /// Gets the number format information.
        /// </summary>
        NumberFormatInfo NumberFormat { get; }
    }
}
