/*
 * Reports Android device facts to the shared base provider: device name and model, phone versus
 * tablet, a display density class, camera support, a format culture built from the device locale
 * and its 24-hour setting, and the current network connection type. Network changes come from a
 * NetworkCallback on Lollipop and later, or from a connectivity broadcast receiver before that.
 * Both paths call NetworkChangeHappened, which posts UpdateNetworkState onto the main looper. The
 * listener is registered in the constructor and released when the application suspends. On resume
 * it is registered again and the network state is refreshed, so the _networkCallback and
 * _networkReceiver fields also act as "is registered" flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Text.Format;
using VelreRa.Extensions;
using VelreRa.Util;
using Java.Interop;
using Java.Util;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.DSL.ViewModel.Service;

namespace DorvaLin.Android.Core.Platform
{
	/// <summary>
	/// Construction subscribes to the lifecycle events of ApplicationBase.Current, so that
	/// application object must already exist when an instance is created.
	/// </summary>
	public class DeviceInfoProvider : DeviceInfoProviderBase
	{
		/// <summary>
		/// Filled lazily by the ConnectivityManager property and reused after that.
		/// </summary>
		private ConnectivityManager _connectivityManager;
		/// <summary>
		/// Non-null only while registered on Lollipop and later; setting it back to null is what
		/// lets RegisterNetworkStateListener register again after a suspend.
		/// </summary>
		private ConnectivityManager.NetworkCallback _networkCallback;
		/// <summary>
		/// Receiver counterpart of _networkCallback, set only below Lollipop, so at most one of the
		/// two fields is set.
		/// </summary>
		private BroadcastReceiver _networkReceiver;

		private Context Context => global::Android.App.Application.Context;

		public override string DeviceName => Xamarin.Essentials.DeviceInfo.Name;
		public override string DeviceModel => Build.Model;
		public override bool IsPhoneDevice => IsPhone();
		public override bool IsMobileNetworkSupported => global::Android.App.Application.Context.PackageManager?.HasSystemFeature(PackageManager.FeatureTelephony) ?? false;

		/// <summary>
		/// Read once, when the instance is created, from the secure ANDROID_ID setting, and not
		/// read again afterwards.
		/// </summary>
		protected override string PlatformDeviceId { get; } = Settings.Secure.GetString(global::Android.App.Application.Context.ContentResolver, Settings.Secure.AndroidId);

		public DeviceInfoProvider(IHashUtil hashUtil) : base(hashUtil)
		{
			RegisterNetworkStateListener();

			ApplicationBase.Current.Resumed += OnApplicationResumed;
			ApplicationBase.Current.Suspending += OnApplicationSuspending;
		}

		private bool IsPhone()
		{
			// The boolean resource resolves through resource qualifiers, so the device counts as a
			// phone whenever isTablet evaluates to false for the current configuration.
			return !Context.Resources.GetBoolean(Resource.Boolean.isTablet);
		}

		public override DisplayResolutionClass GetDisplayResolutionScale()
		{
			var displayResolution = DisplayResolutionClass.Low;
			float density = Context.Resources.DisplayMetrics.Density;

			// Thresholds are checked from the highest down and the first match wins; a density of
			// 2.625 gives Retina2X, 1.5 gives Hq, and 0.75 stays Low.
			if (density >= 3)
				displayResolution = DisplayResolutionClass.Retina3X;
			else if (density >= 2)
				displayResolution = DisplayResolutionClass.Retina2X;
			else if (density >= 1.5)
				displayResolution = DisplayResolutionClass.Hq;
			else if (density >= 1)
				displayResolution = DisplayResolutionClass.Standard;

			return displayResolution;
		}

		/// <summary>
		/// Only Camera is actually checked; every other capability reports false. Both results come
		/// back as already-completed tasks, so no work runs asynchronously.
		/// </summary>
		protected override Task<bool> CalculateCapabilityAsync(DeviceCapability deviceCapability)
		{
			switch (deviceCapability)
			{
				case DeviceCapability.Camera:
					return Task.FromResult(HasSystemFeature(PackageManager.FeatureCamera));
				default:
					return Task.FromResult(false);
			}
		}

		protected override IDeviceCulture CreateFormatCulture()
		{
			// From Android N the primary locale is the first entry of Locales, while older
			// versions expose a single Locale. If no locale is available, the .NET current culture
			// is used unchanged.
			var resourceCulture = Build.VERSION.SdkInt >= BuildVersionCodes.N
				? Context.Resources?.Configuration?.Locales.Get(0)
				: Context.Resources?.Configuration?.Locale;
			if (resourceCulture != null)
				return CreateFormatCulture(resourceCulture);

			return DeviceCulture.FromCultureInfo(System.Globalization.CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Builds formats in three tiers: the exact language-country culture first; then a culture
		/// for the same country whose dates are translated to the device language; finally the .NET
		/// current culture. Whatever the tier, the hour style is then made to match the device's
		/// 24-hour switch.
		/// </summary>
		private IDeviceCulture CreateFormatCulture(Locale locale)
		{
			var language = locale.Language;

			System.Globalization.DateTimeFormatInfo dateTimeFormat;
			System.Globalization.NumberFormatInfo numberFormat = null;
			try
			{
				// Throws when the combined name is not a culture .NET knows, which sends control
				// to the country fallback.
				var exactCulture = new System.Globalization.CultureInfo($"{locale.Language}-{locale.Country}");
				dateTimeFormat = exactCulture.DateTimeFormat;
				numberFormat = exactCulture.NumberFormat;
			}
			catch
			{
				try
				{
					var countryCulture = FindClosestCultureInfoForCountry(locale.Country);
					numberFormat = countryCulture.NumberFormat;
					// If the country culture already uses the device language, its date formats
					// are taken as they are; otherwise they are converted with ToLanguage, while
					// number formats always come from the country culture.
					dateTimeFormat = string.Equals(countryCulture.TwoLetterISOLanguageName, locale.Language)
						? countryCulture.DateTimeFormat
						: countryCulture.DateTimeFormat.ToLanguage(language);
				}
				catch
				{
					// numberFormat can already hold the country culture's value if the date step
					// threw after it was assigned; in that case that value is kept.
					if (numberFormat == null)
						numberFormat = System.Globalization.CultureInfo.CurrentCulture.NumberFormat;

					dateTimeFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat;
				}
			}

			var uses24Hour = dateTimeFormat.Uses24HourFormat();
			// The user's system 24-hour setting wins over the culture default; for example,
			// 12-hour formats on a device set to 24-hour are converted with To24HourFormat.
			var is24HourFormat = DateFormat.Is24HourFormat(Context);

			if (uses24Hour != is24HourFormat)
			{
				dateTimeFormat = is24HourFormat
					? dateTimeFormat.To24HourFormat()
					: dateTimeFormat.To12HourFormat();
			}

			return new DeviceCulture(language, dateTimeFormat, numberFormat);
		}

		/// <summary>
		/// Returns the current culture when the country code is empty or already matches the
		/// current culture's region. Otherwise it returns the first specific culture whose name
		/// ends in "-" plus the code, for example "CH" matching a "-CH" culture, and falls back to
		/// the current culture if none matches. The name match here is case-sensitive, unlike the
		/// region check.
		/// </summary>
		private System.Globalization.CultureInfo FindClosestCultureInfoForCountry(string countryCode)
		{
			var currentCulture = System.Globalization.CultureInfo.CurrentCulture;
			if (string.IsNullOrEmpty(countryCode))
				return currentCulture;

			if (string.Equals(new System.Globalization.RegionInfo(currentCulture.LCID).TwoLetterISORegionName, countryCode, StringComparison.OrdinalIgnoreCase))
				return currentCulture;

			return System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.SpecificCultures).FirstOrDefault(culture => culture.Name.EndsWith("-" + countryCode, StringComparison.Ordinal))
				?? currentCulture;
		}

		private ConnectivityManager ConnectivityManager
		{
			get
			{
				if (_connectivityManager == null)
					_connectivityManager = (ConnectivityManager)global::Android.App.Application.Context.GetSystemService(Context.ConnectivityService);

				return _connectivityManager;
			}
		}

		private void RegisterNetworkStateListener()
		{
			// NetworkCallback requires Lollipop; older versions listen for the CONNECTIVITY_ACTION
			// broadcast instead.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
			{
				// The early return when a listener already exists means repeated resume events
				// never register a second one.
				if (_networkCallback != null) return;

				_networkCallback = new NetworkStateChangeCallback(this);
				// The request is built with no added criteria, and each available, lost or
				// capability-changed event it produces leads to NetworkChangeHappened.
				ConnectivityManager.RegisterNetworkCallback(new NetworkRequest.Builder().Build(), _networkCallback);
			}
			else
			{
				if (_networkReceiver != null) return;

				_networkReceiver = new NetworkStateReceiver(this);
				Context.RegisterReceiver(_networkReceiver, new IntentFilter(ConnectivityManager.ConnectivityAction));
			}
		}

		private void UnregisterNetworkStateListener()
		{
			// Both fields are checked separately, so whichever variant was registered gets
			// released, and each is cleared so the next resume can register again.
			if (_networkCallback != null)
			{
				ConnectivityManager.UnregisterNetworkCallback(_networkCallback);
				_networkCallback = null;
			}

			if (_networkReceiver != null)
			{
				Context.UnregisterReceiver(_networkReceiver);
				_networkReceiver = null;
			}
		}

		private void OnApplicationResumed(object sender, EventArgs eventArgs)
		{
			// make sure we are registered - in case we were unregistered
			RegisterNetworkStateListener();

			// update the network state
			UpdateNetworkState();
		}

		/// <summary>
		/// While the app is in the background no network events arrive; the resume handler makes up
		/// for this by refreshing the state once.
		/// </summary>
		private void OnApplicationSuspending(object sender, EventArgs eventArgs)
		{
			UnregisterNetworkStateListener();
		}

		public void NetworkChangeHappened()
		{
			// Events can arrive on a thread other than the main one, so each event posts its own
			// state update to the main looper.
			Looper.MainLooper.PostAction(TriggerNetworkStateChange);
		}

		private void TriggerNetworkStateChange()
		{
			UpdateNetworkState();
		}

		/// <summary>
		/// The active network is tried first; only when it is missing or not connected are all
		/// networks scanned for the first connected one.
		/// </summary>
		protected override NetworkConnectionType DetermineNetworkConnection()
		{
			var connectionType = DetermineActiveNetworkType();
			if (connectionType == NetworkConnectionType.Unknown)
				connectionType = DetermineNetworkTypeFromAllNetworks();

			return connectionType;
		}

		/// <summary>
		/// Uses its own ConnectivityManager lookup rather than the cached property. It logs the
		/// names of all transport and capability enum values the active network reports, or a
		/// single line when there is no active network or no capabilities.
		/// </summary>
		public override void LogNetworkState()
		{
			var connectivityManager = Context.GetSystemService(Context.ConnectivityService) as ConnectivityManager;
			var network = connectivityManager?.ActiveNetwork;

			if (network == null)
			{
				Logger.Info("The device has no active network connection");
				return;
			}

			var capabilities = connectivityManager?.GetNetworkCapabilities(network);
			if (capabilities == null)
			{
				Logger.Info("Could not get capabilities of the active network");
				return;
			}

			var activeTransports = Enum.GetValues(typeof(TransportType)).Cast<TransportType>()
			                           .Where(x => capabilities.HasTransport(x)).Select(x => Enum.GetName(typeof(TransportType), x));
			Logger.Info("Transport: " + string.Join(",", activeTransports));

			var activeCapabilities = Enum.GetValues(typeof(NetCapability)).Cast<NetCapability>()
			                             .Where(x => capabilities.HasCapability(x)).Select(x => Enum.GetName(typeof(NetCapability), x));
			Logger.Info("Capabilities: " + string.Join(",", activeCapabilities));
		}

		private NetworkConnectionType DetermineActiveNetworkType()
		{
			var activeNetworkInfo = ConnectivityManager?.ActiveNetworkInfo;
			if (activeNetworkInfo == null)
				return NetworkConnectionType.Unknown;

			return DetermineNetworkType(activeNetworkInfo);
		}

		private NetworkConnectionType DetermineNetworkTypeFromAllNetworks()
		{
			IEnumerable<NetworkInfo> networkInfos;

			// On Lollipop and later each Network is resolved to its NetworkInfo and nulls are
			// dropped; earlier versions list NetworkInfo objects directly.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
			{
				networkInfos = ConnectivityManager
					?.GetAllNetworks()
					.Select(network => ConnectivityManager?.GetNetworkInfo(network))
					.Where(networkInfo => networkInfo != null);
			}
			else
			{
				networkInfos = ConnectivityManager
					?.GetAllNetworkInfo()
					.Where(networkInfo => networkInfo != null);
			}

			if (networkInfos == null)
				return NetworkConnectionType.Unknown;

			// Order follows what the system returns, so when several networks are connected the
			// first one listed decides the type.
			return networkInfos
				.Select(DetermineNetworkType)
				.FirstOrDefault(connectionType => connectionType != NetworkConnectionType.Unknown);
		}

		private NetworkConnectionType DetermineNetworkType(NetworkInfo networkInfo)
		{
			// Null or disconnected info maps to Unknown, so callers move on to the next network.
			if (!IsConnected(networkInfo))
				return NetworkConnectionType.Unknown;

			// Wimax and Bluetooth are reported as Wifi, and Dummy and VPN as Ethernet; every type
			// not listed, including all mobile variants, counts as Cellular.
			switch (networkInfo.Type)
			{
				// wifi
				case ConnectivityType.Wifi:
				case ConnectivityType.Wimax:
				case ConnectivityType.Bluetooth:
					return NetworkConnectionType.Wifi;

				case ConnectivityType.Dummy:
				case ConnectivityType.Ethernet:
				case ConnectivityType.Vpn:
					return NetworkConnectionType.Ethernet;

				// cellular / mobile
				case ConnectivityType.Mobile:
				case ConnectivityType.MobileDun:
				case ConnectivityType.MobileHipri:
				default:
					return NetworkConnectionType.Cellular;
			}
		}

		private bool IsConnected(NetworkInfo? activeNetworkInfo)
		{
			if (activeNetworkInfo == null)
				return false;

			return activeNetworkInfo.IsConnected;
		}

		private bool HasSystemFeature(string featureName)
		{
			return Context.ApplicationContext.PackageManager.HasSystemFeature(featureName);
		}
	}

	/// <summary>
	/// Forwards availability, loss and capability changes to the provider; it keeps no state other
	/// than the provider reference.
	/// </summary>
	public sealed class NetworkStateChangeCallback : ConnectivityManager.NetworkCallback
	{
		private readonly DeviceInfoProvider _deviceInfoProvider;

		public NetworkStateChangeCallback(DeviceInfoProvider deviceInfoProvider)
		{
			_deviceInfoProvider = deviceInfoProvider;
		}

		public override void OnAvailable(global::Android.Net.Network? network)
		{
			base.OnAvailable(network);

			_deviceInfoProvider.NetworkChangeHappened();
		}

		public override void OnCapabilitiesChanged(global::Android.Net.Network? network, NetworkCapabilities? networkCapabilities)
		{
			base.OnCapabilitiesChanged(network, networkCapabilities);

			_deviceInfoProvider.NetworkChangeHappened();
		}

		public override void OnLost(global::Android.Net.Network? network)
		{
			base.OnLost(network);

			_deviceInfoProvider.NetworkChangeHappened();
		}
	}

	public sealed class NetworkStateReceiver : BroadcastReceiver
	{
		private readonly DeviceInfoProvider _deviceInfoProvider;

		public NetworkStateReceiver(DeviceInfoProvider deviceInfoProvider)
		{
			_deviceInfoProvider = deviceInfoProvider;
		}

		/// <summary>
		/// Only broadcasts that carry extras trigger a network state update.
		/// </summary>
		public override void OnReceive(Context? context, Intent? intent)
		{
			if (intent.Extras != null)
				_deviceInfoProvider.NetworkChangeHappened();
		}
	}
}
