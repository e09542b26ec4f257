namespace VelreRa.Http
{
    public class WebService : IWebService
    {
        public string Host { get; set; }
        public int Port { get; set; }
        public bool Ssl { get; set; }
        public string BasePath { get; set; }
    }

    /// <summary>
    /// A web service whose base path is fixed by the subclass.
    /// </summary>
    public abstract class FixedBasePathWebService : IWebService
    {
        public string Host { get; set; }
        public int Port { get; set; }
        public bool Ssl { get; set; }
        public string BasePath => GetBasePath();

        protected abstract string GetBasePath();
    }
}
