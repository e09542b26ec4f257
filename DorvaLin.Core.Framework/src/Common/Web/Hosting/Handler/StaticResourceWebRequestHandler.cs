/*
 * Serves one embedded assembly resource for every request. The resource is located either by an
 * assembly and full resource name, or by a type's assembly and namespace plus a sub-name. Content
 * is built anew on each call, and a missing resource gives a 404.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using VelreRa.Storage;
using DorvaLin.Core.Framework.Common.Web.Hosting.Request;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response.Content;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Handler
{
	public class StaticResourceWebRequestHandler :
		IWebRequestHandler
	{
		private readonly Assembly _assembly;
		private readonly string _resourcePathAndName;
		private readonly ContentType _contentType;
		private readonly TimeSpan? _cacheDuration;

		public StaticResourceWebRequestHandler(
			Assembly assembly,
			string resourcePathAndName,
			ContentType contentType,
			TimeSpan? cacheDuration = null)
		{
			_assembly = assembly;
			_resourcePathAndName = resourcePathAndName;
			_contentType = contentType;
			_cacheDuration = cacheDuration;
		}

		public StaticResourceWebRequestHandler(
			Type baseType,
			string resourceSubPathAndName,
			ContentType contentType,
			TimeSpan? cacheDuration = null)
		{
			_assembly = baseType.GetTypeInfo().Assembly;
			_resourcePathAndName = (baseType.Namespace + "." + resourceSubPathAndName).Trim('.');
			_contentType = contentType;
			_cacheDuration = cacheDuration;
		}

		public Task<IWebResponse> HandleAsync(IWebRequest request, WebPath relevantPath)
		{
			// A null result means no such resource exists in the assembly.
			var content = ResourceWebResponseContent.Create(_assembly, _resourcePathAndName, _contentType, _cacheDuration);
			if (content == null)
			{
				return Task.FromResult(WebResponse.CreateNotFound());
			}
			// The cache duration given to the content decides the response's caching headers.
			return Task.FromResult(WebResponse.CreateSuccess(content));
		}
	}
}
