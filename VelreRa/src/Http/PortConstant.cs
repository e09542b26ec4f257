namespace VelreRa.Http
{
    /// <summary>
    /// The standard ports of the two schemes a web service is reached by.
    /// </summary>
    public static class PortConstant
    {
        public const int Http = 80;
        public const int Https = 443;
    }
}
