namespace LorleRix.Backend.Interface.Environment
{
    /// <summary>
    /// Provides functionality to hide deviceIndependent network checks
    /// </summary>
    public interface INetworkStateProvider
    {
        /// <summary>
        /// determines if a network connection is available
        /// </summary>
        bool NetworkConnectionAvailable { get; }
    }
}
