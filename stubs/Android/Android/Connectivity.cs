// Stand-in for the Android host API: android.net connectivity (the host has one network, the machine's, seen as
// ethernet and connected when the machine has an interface up), java.util.Locale with the configuration's locales
// (the machine's culture), and android.text.format.DateFormat (24-hour clock when the culture's time pattern has "H").
using System;
using System.Linq;
using System.Net.NetworkInformation;
using Android.Runtime;

namespace Android.Net
{
    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1,
        MobileMms = 2,
        MobileSupl = 3,
        MobileDun = 4,
        MobileHipri = 5,
        Wimax = 6,
        Bluetooth = 7,
        Dummy = 8,
        Ethernet = 9,
        Vpn = 17,
    }

    public enum TransportType
    {
        Cellular = 0,
        Wifi = 1,
        Bluetooth = 2,
        Ethernet = 3,
        Vpn = 4,
    }

    public enum NetCapability
    {
        Internet = 12,
        NotRestricted = 13,
        Validated = 16,
    }

    [Register("android/net/Network", DoNotGenerateAcw = true)]
    public class Network : Java.Lang.Object
    {
        internal Network()
        {
        }
    }

    [Register("android/net/NetworkInfo", DoNotGenerateAcw = true)]
    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo()
        {
        }

        public ConnectivityType Type => ConnectivityType.Ethernet;

        public bool IsConnected => ConnectivityManager.MachineIsOnline;
    }

    [Register("android/net/NetworkCapabilities", DoNotGenerateAcw = true)]
    public class NetworkCapabilities : Java.Lang.Object
    {
        internal NetworkCapabilities()
        {
        }

        public bool HasTransport(TransportType transportType) => transportType == TransportType.Ethernet;

        /// <summary>
        /// Any capability asked for, Internet and Validated alike, gives the same answer here:
        /// whether the machine is online. Android answers each capability of the network
        /// separately.
        /// </summary>
        public bool HasCapability(NetCapability capability) => ConnectivityManager.MachineIsOnline;
    }

    [Register("android/net/NetworkRequest", DoNotGenerateAcw = true)]
    public class NetworkRequest : Java.Lang.Object
    {
        NetworkRequest()
        {
        }

        [Register("android/net/NetworkRequest$Builder", DoNotGenerateAcw = true)]
        public class Builder : Java.Lang.Object
        {
            public NetworkRequest Build() => new NetworkRequest();
        }
    }

    [Register("android/net/ConnectivityManager", DoNotGenerateAcw = true)]
    public class ConnectivityManager : Java.Lang.Object
    {
        public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";

        static readonly Network _machineNetwork = new Network();

        internal static bool MachineIsOnline => NetworkInterface.GetIsNetworkAvailable()
            || NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up);

        public Network ActiveNetwork => MachineIsOnline ? _machineNetwork : null;

        public NetworkInfo ActiveNetworkInfo => MachineIsOnline ? new NetworkInfo() : null;

        public Network[] GetAllNetworks() => new[] { _machineNetwork };

        public NetworkInfo GetNetworkInfo(Network network) => network == _machineNetwork ? new NetworkInfo() : null;

        public NetworkInfo[] GetAllNetworkInfo() => new[] { new NetworkInfo() };

        public NetworkCapabilities GetNetworkCapabilities(Network network) => network == _machineNetwork ? new NetworkCapabilities() : null;

        // The machine's network does not come and go while the host runs: no callback is called.
        public void RegisterNetworkCallback(NetworkRequest request, NetworkCallback networkCallback)
        {
        }

        /// <summary>
        /// Unregistering a callback that was never registered does nothing here, where Android
        /// throws IllegalArgumentException.
        /// </summary>
        public void UnregisterNetworkCallback(NetworkCallback networkCallback)
        {
        }

        [Register("android/net/ConnectivityManager$NetworkCallback", DoNotGenerateAcw = true)]
        public class NetworkCallback : Java.Lang.Object
        {
            public virtual void OnAvailable(Network network)
            {
            }

            public virtual void OnCapabilitiesChanged(Network network, NetworkCapabilities networkCapabilities)
            {
            }

            public virtual void OnLost(Network network)
            {
            }
        }
    }
}

namespace Java.Util
{
    [Register("java/util/Locale", DoNotGenerateAcw = true)]
    public sealed class Locale : Java.Lang.Object
    {
        /// <summary>
        /// Language and country are kept exactly as given, with no null check, while
        /// java.util.Locale lowercases the language, uppercases the country and throws
        /// NullPointerException on null.
        /// </summary>
        public Locale(string language, string country)
        {
            Language = language;
            Country = country;
        }

        public string Language { get; }

        public string Country { get; }

        internal static Locale FromCulture(System.Globalization.CultureInfo culture)
        {
            var region = culture.Name.Contains('-') ? culture.Name.Substring(culture.Name.IndexOf('-') + 1) : "";
            return new Locale(culture.TwoLetterISOLanguageName, region);
        }
    }
}

namespace Android.OS
{
    [Register("android/os/LocaleList", DoNotGenerateAcw = true)]
    public sealed class LocaleList : Java.Lang.Object
    {
        readonly Java.Util.Locale[] _locales;

        internal LocaleList(params Java.Util.Locale[] locales)
        {
            _locales = locales;
        }

        public Java.Util.Locale Get(int index) => index >= 0 && index < _locales.Length ? _locales[index] : null;
    }
}

namespace Android.Content.Res
{
    public sealed partial class Configuration
    {
        public Java.Util.Locale Locale => Java.Util.Locale.FromCulture(System.Globalization.CultureInfo.CurrentCulture);

        public Android.OS.LocaleList Locales => new Android.OS.LocaleList(Locale);
    }
}

namespace Android.Text.Format
{
    [Register("android/text/format/DateFormat", DoNotGenerateAcw = true)]
    public class DateFormat : Java.Lang.Object
    {
        /// <summary>
        /// The context is not read, so the user's 12/24-hour system setting has no effect here.
        /// Android checks that setting before it falls back to the locale's time pattern.
        /// </summary>
        public static bool Is24HourFormat(Android.Content.Context context)
        {
            return System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern.Contains('H');
        }
    }
}

namespace Android.Content.Res
{
    public enum KeyboardType
    {
        Undefined = 0,
        Nokeys = 1,
        Qwerty = 2,
        Twelvekey = 3,
    }

    public sealed partial class Configuration
    {
        // The host is used with the machine's keyboard.
        public KeyboardType Keyboard => KeyboardType.Qwerty;
    }
}
