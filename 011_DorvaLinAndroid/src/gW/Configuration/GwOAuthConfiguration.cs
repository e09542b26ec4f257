/*
 * Supplies the OAuth client id, choosing one of two values depending on whether the device
 * provider reports a phone or a tablet.
 */
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.CrossApp.gW.Configuration;

namespace DorvaLin.Android.gW.Configuration;

internal sealed class GwOAuthConfiguration: GwOAuthConfigurationBase
{
    private readonly IDeviceInfoProvider _deviceInfoProvider;

    public GwOAuthConfiguration(IDeviceInfoProvider deviceInfoProvider)
        => this._deviceInfoProvider = deviceInfoProvider;

    /// <summary>
    /// The device check runs on every read, since the property is not cached.
    /// </summary>
    public override string ClientId => GetClientId();

    private string GetClientId()
        => this._deviceInfoProvider.IsPhoneDevice
            ? "YOUR_PHONE_CLIENT_ID"
            : "YOUR_TABLET_CLIENT_ID";
}
