/*
 * Builds the string-based, script-facing API for one web app host, bound to the form it came from.
 */
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.WebApp.Interop;

namespace DorvaLin.Core.Framework.WebApp.Api
{
    public interface IWebAppApiFactory
    {
        IWebAppSerializedApi CreateSerializedApi(IFormViewModel sourceForm, IWebAppHost webAppHost);
    }
}
