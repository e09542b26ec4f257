/*
 * Declares a listener bound to a base URI with security settings. It starts asynchronously and
 * stops synchronously.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Security;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Server
{
	public interface IWebServerListener
	{
		Uri BaseUri { get; }
		IWebServerSecurity Security { get; }

		Task StartAsync();
		void Stop();
	}
}
