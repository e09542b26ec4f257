/*
 * Models an incoming HTTP request. Method, base URI and path are fixed at construction, and
 * headers are added afterwards through AddHeader. Authorization, BodyLength and BodyContentType
 * are recomputed from the headers on every read. CopyBodyToAsync uses BodyStream, which is set
 * internally, and copies only as many bytes as the Content-Length header gives.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend.Http;
 
namespace DorvaLin.Core.Framework.Common.Web.Hosting.Request
{
	class WebRequest : IWebRequest
	{
		private readonly Uri _baseUri;
		private readonly HttpHeaderCollection _headers = new HttpHeaderCollection();
 
		internal WebRequest(string method, Uri baseUri, string path)
		{
			_baseUri = baseUri;
			Method = method;
			_baseUri = baseUri;
			Path = path;
		}
 
		public string Method { get; }
		public string Path { get; }
		public Uri AbsoluteUri
		{
			get
			{
				Uri absoluteUri;
				// Path is resolved against the base URI, and the getter returns null instead of
				// throwing when the two cannot form a URI.
				if (!Uri.TryCreate(_baseUri, Path, out absoluteUri))
					return null;
 
				return absoluteUri;
			}
		}
		public IReadOnlyHttpHeaderCollection Headers
		{
			get
			{
				return _headers;
			}
		}
		public string Authorization
		{
			get
			{
				string headerValue;
				if (!Headers.TryGetFirstValue("Authorization", out headerValue)) return null;
				return headerValue;
			}
		}
		public long BodyLength
		{
			get
			{
				string cl;
				long l;
				// A missing or non-numeric Content-Length gives 0, so CopyBodyToAsync then copies
				// nothing.
				if (!Headers.TryGetFirstValue("Content-Length", out cl) || !long.TryParse(cl, out l))
					return 0;
				return l;
			}
		}
		public WebContentType? BodyContentType
		{
			get
			{
				string ct;
				if (!Headers.TryGetFirstValue("Content-Type", out ct))
					return null;
 
				return ParseContentType(ct);
			}
		}
		public IWebRequestStream BodyStream
		{
			get; internal set;
		}

		public void AddHeader(string name, string value)
		{
			_headers.Add(name, value);
		}

		/// <summary>
		/// The type is the untrimmed text before the first semicolon. For example,
		/// "multipart/form-data; boundary=abc" gives type "multipart/form-data", no charset and
		/// boundary "abc". An empty type, as in "; charset=x", returns null.
		/// </summary>
		private static WebContentType? ParseContentType(string headerValue)
		{
			var type = headerValue;
			string charSet = null;
			string boundary = null;
			if (type.Contains(";"))
			{
				var split = type.Split(';');
				type = split[0];
 
				for (int i = 1; i < split.Length; i++)
				{
					var test = split[i].Trim();
					string charSetPart;
					if (TryGetContentTypeParameter(test, "charset=", out charSetPart))
						charSet = charSetPart;
 
					string boundaryPart;
					if (TryGetContentTypeParameter(test, "boundary=", out boundaryPart))
						boundary = boundaryPart;
				}
			}
 
			if (!string.IsNullOrEmpty(type))
				return new WebContentType(type, charSet, boundary);
 
			return null;
		}
		private static bool TryGetContentTypeParameter(string part, string name, out string value)
		{
			value = null;
			// The prefix match ignores case, so "CHARSET=utf-8" gives "utf-8"; the rest is kept as
			// is, quotes included.
			if ( part.StartsWith(name, StringComparison.OrdinalIgnoreCase))
				value = part.Substring(name.Length);
 
			return value!=null;
		}
		public async Task CopyBodyToAsync(Stream targetStream, CancellationToken cancellationToken = default(CancellationToken))
		{
			if(BodyLength>0)
				await BodyStream.CopyToAsync(targetStream, BodyLength, cancellationToken);
		}
	}
}
