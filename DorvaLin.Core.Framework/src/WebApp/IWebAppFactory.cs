using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.WebApp.Api;

namespace DorvaLin.Core.Framework.WebApp
{
   public interface IWebAppFactory
   {
      /// <summary>
      /// Builds the API a web app host uses, bound to its source form.
      /// </summary>
      IWebAppSerializedApi CreateSerializedApi(IFormViewModel sourceForm, IWebAppHost webAppHost);
   }
}
