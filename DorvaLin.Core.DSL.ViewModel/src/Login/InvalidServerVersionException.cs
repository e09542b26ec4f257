namespace DorvaLin.Core.DSL.ViewModel.Login
{
    using LorleRix.DomainEntity;
    using DorvaLin.Core.DSL.ViewModel.RuntimeException;

    /// <summary>
    /// Thrown when the server version is invalid.
    /// </summary>
    public class InvalidServerVersionException : ApplicationRuntimeException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidServerVersionException"/> class.
        /// </summary>
        /// <param name="serverVersion"></param>
        public InvalidServerVersionException(ServerVersionInformation serverVersion)
            : base(string.Format("'{0}' is invalid", serverVersion), null)
        {
        }
    }
}
