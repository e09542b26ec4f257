namespace LorleRix.Backend.Interface.Strings
{
    /// <summary>
    /// Texts of this part shown to the user.
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// {0}: the date the certificate expired.
        /// </summary>
        public static string SslCertificateExpiredErrorMessage => "The server's SSL certificate expired on {0}. ";

        /// <summary>
        /// {0} and {1}: the two host names the certificate check reports.
        /// </summary>
        public static string SslCertificateHostnameInvalidErrorMessage => "The server's SSL certificate does not match its host name ({0}, {1}). ";
    }
}
