/*
 * Builds response content from an embedded assembly resource. It returns null when the assembly is
 * null or the resource name is not found; otherwise the returned content owns the resource stream.
 */
using System.Reflection;
using VelreRa.Storage;
 
namespace DorvaLin.Core.Framework.Common.Web.Hosting.Response.Content
{
	internal static class ResourceWebResponseContent
	{
		public static IWebResponseContent Create(Assembly assembly, string resourcePathAndName, ContentType contentType, System.TimeSpan?cacheDuration=null)
		{
			var stream = assembly?.GetManifestResourceStream(resourcePathAndName);
 
			if(stream == null)
				return null;
 
			return new StreamWebResponseContent(stream, contentType, cacheDuration: cacheDuration);
		}
	}
}
