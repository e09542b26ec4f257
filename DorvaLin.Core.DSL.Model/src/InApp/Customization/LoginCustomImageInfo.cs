namespace DorvaLin.Core.DSL.Model.InApp.Customization
{
    /// <summary>
    /// An image of the login screen: the file the server delivers it as and its content hash.
    /// </summary>
    public class LoginCustomImageInfo
    {
        public string FileName { get; }

        public string Hash { get; }

        public LoginCustomImageInfo(string fileName, string hash)
        {
            FileName = fileName;
            Hash = hash;
        }
    }
}
