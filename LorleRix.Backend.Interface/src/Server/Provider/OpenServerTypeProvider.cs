namespace LorleRix.Backend.Interface.Server.Provider
{
    /// <summary>
    /// The server type of a product that talks to an Open server (registered by 014's PIAApp).
    /// </summary>
    public class OpenServerTypeProvider : IServerTypeProvider
    {
        public ServerType ServerType => ServerType.Open;
    }
}
