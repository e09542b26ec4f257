namespace VelreRa.Util
{
    /// <summary>
    /// Tells the app's version (e.g. "8.7.3"), which the REST executor adds to the product key.
    /// </summary>
    public interface IAppInfoProvider
    {
        string Version { get; }
    }
}
