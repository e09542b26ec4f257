/*
 * Obtains a server's leaf certificate for an https address together with its trust issues, so a
 * failed TLS check can be explained. Certificates come either from a separate connection that
 * accepts any chain and hostname, or from an Android SslError. Both paths share one static cache
 * keyed case-insensitively by scheme, host and port. Null results are never cached, so a failed
 * lookup is tried again on the next call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Android.Net.Http;
using VelreRa.Extensions;
using VelreRa.Logging;
using Java.Net;
using Java.Security;
using Javax.Net.Ssl;
using LorleRix.Backend.Http.ServerCertificates;
using Uri = System.Uri;

namespace DorvaLin.Android.Core.Platform.Http
{
	public static class ServerCertificateLoader
	{
		private static readonly ILogger Logger = LogManager.Get("ServerCertificateLoader");

		private static readonly IDictionary<string, ServerCertificate> CertificateCache =
			new Dictionary<string, ServerCertificate>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Accepts every hostname so the download connection is not refused before the certificate
		/// can be read.
		/// </summary>
		private class NullHostnameVerifier : Java.Lang.Object, IHostnameVerifier
		{
			public bool Verify(string hostname, ISSLSession session)
			{
				return true;
			}
		}

		/// <summary>
		/// Performs no chain checks, letting the handshake finish for untrusted, expired or
		/// mismatched certificates.
		/// </summary>
		private class NullX509TrustManager : Java.Lang.Object, IX509TrustManager
		{
			public void CheckClientTrusted(Java.Security.Cert.X509Certificate[] chain, string authType)
			{
			}

			public void CheckServerTrusted(Java.Security.Cert.X509Certificate[] chain, string authType)
			{
			}
			
			public Java.Security.Cert.X509Certificate[] GetAcceptedIssuers()
			{
				return null;
			}
		}

		/// <summary>
		/// Built once on the first download and reused by all later ones.
		/// </summary>
		private static SSLContext _sslContext;

		public static async Task<ServerCertificate> GetCertificateAsync(
			Uri uri,
			ServerCertificateTrustIssue failedTrustIssue,
			IReadOnlyCollection<ServerCertificateTrustIssue> ignoredTrustIssues,
			bool forceReload = false)
		{
			if (!uri.Scheme.Equals("https", StringComparison.OrdinalIgnoreCase))
			{
				return null;
			}

			var serverKey = uri.GetComponents(
				UriComponents.Scheme | UriComponents.Host | UriComponents.Port,
				UriFormat.UriEscaped);

			// forceReload replaces the cached entry only when the new download succeeds; on
			// failure the call returns null while the old entry stays.
			if (forceReload || !CertificateCache.TryGetValue(serverKey, out var certificate))
			{
				certificate = await DownloadCertificateAsync(new Uri(uri, "/"), failedTrustIssue, ignoredTrustIssues);

				if (certificate != null)
				{
					CertificateCache[serverKey] = certificate;
				}
			}

			return certificate;
		}

		public static ServerCertificate GetCertificateFromError(Uri uri, SslError sslError)
		{
			if (!uri.Scheme.Equals("https", StringComparison.OrdinalIgnoreCase))
			{
				return null;
			}

			var serverKey = uri.GetComponents(
				UriComponents.Scheme | UriComponents.Host | UriComponents.Port,
				UriFormat.UriEscaped);

			// Unlike the async path there is no reload: a cached certificate from either source
			// wins over the one in the error.
			if (!CertificateCache.TryGetValue(serverKey, out var certificate))
			{
				certificate = ExractCertificateFromError(uri, sslError);

				if (certificate != null)
				{
					CertificateCache[serverKey] = certificate;
				}
			}

			return certificate;
		}

		private static ServerCertificate ExractCertificateFromError(Uri uri, SslError sslError)
		{
			// The saved state bundle exposes the certificate bytes under this key; a missing entry
			// means there is nothing to inspect.
			var x509CertificateBytes = 
				SslCertificate.SaveState(sslError.Certificate).GetByteArray("x509-certificate");

			if (x509CertificateBytes == null)
			{
				return null;
			}

			var x509Certificate = new X509Certificate2(x509CertificateBytes);

			ServerCertificateTrustIssue? error = null;

			// Each later check overwrites the earlier one, so precedence is NotYetValid, Expired,
			// NameMismatch, Untrusted; for example Untrusted plus Expired yields Expired.
			if (sslError.HasError(SslErrorType.Untrusted))
			{
				error = ServerCertificateTrustIssue.UnknownAuthority;
			}

			if (sslError.HasError(SslErrorType.Idmismatch))
			{
				error = ServerCertificateTrustIssue.NameMismatch;
			}

			if (sslError.HasError(SslErrorType.DateInvalid) 
				|| sslError.HasError(SslErrorType.Expired))
			{
				error = ServerCertificateTrustIssue.Expired;
			}

			if (sslError.HasError(SslErrorType.Notyetvalid))
			{
				error = ServerCertificateTrustIssue.NotYetValid;
			}

			// An error of any other type gives no certificate, and nothing is cached.
			if (!error.HasValue)
			{
				return null;
			}

			var trustIssues = DetectTrustIssues(uri, x509Certificate, error.Value, Array.Empty<ServerCertificateTrustIssue>());
			
			return new ServerCertificate(x509Certificate, trustIssues);
		}
		
		private static async Task<ServerCertificate> DownloadCertificateAsync(
			Uri uri,
			ServerCertificateTrustIssue failedTrustIssue,
			IReadOnlyCollection<ServerCertificateTrustIssue> ignoredTrustIssues)
		{
			try
			{
				if (_sslContext == null)
				{
					var trustAllCerts = new ITrustManager[]
					{
						new NullX509TrustManager()
					};

					var sslContext = SSLContext.GetInstance("TLS");

					if (sslContext == null)
					{
						return null;
					}
					
					sslContext.Init(null, trustAllCerts, null);

					_sslContext = sslContext;
				}

				// The blocking connect and read run on a thread-pool thread.
				return await Task.Run(() =>
				{
					var connection = (Javax.Net.Ssl.HttpsURLConnection) new URL(uri.AbsoluteUri).OpenConnection();

					if (connection == null)
					{
						return null;
					}

					connection.SSLSocketFactory = _sslContext.SocketFactory;
					connection.HostnameVerifier = new NullHostnameVerifier();

					try
					{
						connection.Connect();
					}
					catch (Exception)
					{
						// Connection failures return null without the log entry that other
						// exceptions get below.
						return null;
					}

					var x509CertificateBytes = connection
						.GetServerCertificates()
						?.FirstOrDefault()
						?.GetEncoded();

					connection.Disconnect();

					if (x509CertificateBytes == null)
					{
						return null;
					}

					var x509Certificate = new X509Certificate2(x509CertificateBytes);

					var trustIssues = DetectTrustIssues(uri, x509Certificate, failedTrustIssue, ignoredTrustIssues);

					return new ServerCertificate(x509Certificate, trustIssues);
				});
			}
			catch (Exception e)
			{
				Logger.Error($"Failed downloading certificate for \"{uri}\".", e);
				return null;
			}
		}

		private static IReadOnlyCollection<ServerCertificateTrustIssue> DetectTrustIssues(
			Uri uri,
			X509Certificate2 x509Certificate,
			ServerCertificateTrustIssue failedTrustIssue,
			IReadOnlyCollection<ServerCertificateTrustIssue> ignoredTrustIssues)
		{
			// The result starts as a copy of every issue in ignoredTrustIssues, so those issues
			// are always reported.
			var trustIssues = new HashSet<ServerCertificateTrustIssue>(ignoredTrustIssues);

			// Unknown authority is not checked here; it is reported only when it was the reported
			// failure.
			if (failedTrustIssue == ServerCertificateTrustIssue.UnknownAuthority)
			{
				trustIssues.Add(failedTrustIssue);
			}

			// Hostname
			{
				// Skipped when the issue is already present; otherwise it is added for a reported
				// mismatch or when the host check fails.
				if (!trustIssues.Contains(ServerCertificateTrustIssue.NameMismatch))
				{
					if (failedTrustIssue == ServerCertificateTrustIssue.NameMismatch
					    || !ServerCertificateValidator.HasValidHostname(x509Certificate, uri.Host, false))
					{
						trustIssues.Add(ServerCertificateTrustIssue.NameMismatch);
					}
				}
			}

			// Validity
			{
				// A reported date failure is taken as is; otherwise the dates are checked
				// directly. Example: failedTrustIssue Expired, no ignored issues and a certificate
				// for another host give Expired and NameMismatch.
				if (failedTrustIssue == ServerCertificateTrustIssue.NotYetValid
				    || failedTrustIssue == ServerCertificateTrustIssue.Expired)
				{
					trustIssues.Add(failedTrustIssue);
				}
				else
				{
					trustIssues.AddRange(ServerCertificateValidator.GetDateValidityIssues(x509Certificate, true));
				}
			}

			return trustIssues;
		}
	}
}
