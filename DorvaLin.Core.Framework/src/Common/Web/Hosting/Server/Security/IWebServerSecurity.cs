/*
 * Declares server-side security: whether TLS is enabled, server and client certificates with
 * private keys, and credentials. It also offers an asynchronous method that takes a raw client
 * stream and returns the stream to use instead.
 */
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Cryptography;
using DorvaLin.Core.Framework.Common.Web.Security;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Server.Security
{
	public interface IWebServerSecurity
	{
		bool TlsEnabled { get; }
		ICrossCertificateWithPrivateKey ServerCertificate { get; }
		ICrossCertificateWithPrivateKey ClientCertificate { get; }
		WebCredentials Credentials { get; }
		Task<Stream> GetSecureClientStreamAsync(Stream clientStream);
	}
}
