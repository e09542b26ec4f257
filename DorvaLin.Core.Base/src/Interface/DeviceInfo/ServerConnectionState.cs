#pragma warning disable 1591 // Missing XML-comment

namespace DorvaLin.Core.Base.Interface.DeviceInfo
{
    /// <summary>
    /// Describes the available server connection states and serves
    /// e. g. the <see cref="ServerConnectionStateChangedEventArgs"/> class as embedded type.
    /// </summary>
    public enum ServerConnectionState
    {
        /// <summary>
        /// NotConnected is first, so it is the default value of 0.
        /// </summary>
        NotConnected,
        Connected,

        /// <summary>
        /// Other names for the same two states.
        /// </summary>
        Offline = NotConnected,
        Unavailable = NotConnected,
        Online = Connected,
        Available = Connected,
    }
}
