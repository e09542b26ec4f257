namespace DorvaLin.Core.DSL.Model.InApp.WebApi
{
    /// <summary>
    /// The web API package the web widgets run against, named by its content hash.
    /// </summary>
    public class WebApiDefinition
    {
        public string ContentPackageHash { get; }

        public WebApiDefinition(string contentPackageHash)
        {
            ContentPackageHash = contentPackageHash;
        }
    }
}
