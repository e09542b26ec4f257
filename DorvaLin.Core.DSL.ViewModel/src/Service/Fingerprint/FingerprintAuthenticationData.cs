/*
 * Pairs a fingerprint check's result with login data, which is filled only on success.
 */
using VelreRa.Http;

namespace DorvaLin.Core.DSL.ViewModel.Service.Fingerprint
{
    public class FingerprintAuthenticationData
    {
        public FingerprintAuthenticationResult FingerprintAuthenticationResult { get; set; }
        public LoginData LoginData { get; set; }
    }
}
