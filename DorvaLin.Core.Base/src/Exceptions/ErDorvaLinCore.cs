namespace DorvaLin.Core.Base.Exceptions
{
    /// <summary>
    /// Messages of the exceptions the core throws itself.
    /// </summary>
    public static class ErDorvaLinCore
    {
        /// <summary>
        /// Thrown by storage backends for calls that only the server can answer.
        /// </summary>
        public static string ex_storageBackend_supportsOnlineOnly => "The storage backend supports this operation only online.";
    }
}
