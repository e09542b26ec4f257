namespace LorleRix.Backend.Interface.Http.Interfaces
{
    /// <summary>
    /// This interface observes the servers reachability.
    /// </summary>
    public interface IServerReachabilityObserver
    {
        /// <summary>
        /// Handler gets called if connection to server is successful.
        /// </summary>
        /// <returns></returns>
        void ServerIsReachable();

        /// <summary>
        /// Handler gets called if server is unreachable.
        /// </summary>
        /// <returns></returns>
        void ServerIsUnreachable();

    }
}
