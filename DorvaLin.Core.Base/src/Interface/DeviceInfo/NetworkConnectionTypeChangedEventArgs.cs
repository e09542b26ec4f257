using System;

namespace DorvaLin.Core.Base.Interface.DeviceInfo
{
    /// <summary>
    /// Raised with the network connection type before and after the change.
    /// </summary>
    public class NetworkConnectionTypeChangedEventArgs : EventArgs
    {
        public NetworkConnectionTypeChangedEventArgs(NetworkConnectionType oldType, NetworkConnectionType newType)
        {
            OldType = oldType;
            NewType = newType;
        }

        public NetworkConnectionType OldType { get; }

        public NetworkConnectionType NewType { get; }
    }
}
