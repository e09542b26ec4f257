/*
 * Enumerates the reasons a server certificate can fail its trust checks.
 */
namespace LorleRix.Backend.Http.ServerCertificates
{
    public enum ServerCertificateTrustIssue
    {
        Expired, 
        NotYetValid,
        ValidityTooLong, 
        NameMismatch,
        UnknownAuthority
    }
}
