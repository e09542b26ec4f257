using System;

namespace DorvaLin.Core.Base.Interface.DeviceInfo
{
    /// <summary>
    /// Raised with the connection state to the server before and after the change.
    /// </summary>
    public class ServerConnectionStateChangedEventArgs : EventArgs
    {
        public ServerConnectionStateChangedEventArgs(ServerConnectionState oldState, ServerConnectionState newState)
        {
            OldState = oldState;
            NewState = newState;
        }

        public ServerConnectionState OldState { get; }

        public ServerConnectionState NewState { get; }
    }
}
