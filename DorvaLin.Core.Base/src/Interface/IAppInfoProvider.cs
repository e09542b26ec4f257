namespace DorvaLin.Core.Base.Interface
{
    /// <summary>
    /// Describes app properties
    /// </summary>
    public interface IAppInfoProvider
    {
        /// <summary>
        /// Returns version info
        /// </summary>
        string VersionInfo { get; }

        /// <summary>
        /// Returns DorvaLin version
        /// </summary>
        string Version { get; }

        /// <summary>
        /// Gets the product invariant version (excludes hotfix). 
        /// </summary>
        string ProductInvariantVersion { get; }
    }
}
