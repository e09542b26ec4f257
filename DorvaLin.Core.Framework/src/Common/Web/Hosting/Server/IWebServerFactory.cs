/*
 * Declares a factory whose Create call returns a web server.
 */
namespace DorvaLin.Core.Framework.Common.Web.Hosting.Server
{
    internal interface IWebServerFactory
    {
        IWebServer Create();
    }
}
