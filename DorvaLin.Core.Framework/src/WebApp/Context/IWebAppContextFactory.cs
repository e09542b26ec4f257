/*
 * Builds the web app context for a form view model, and wraps one named core context item as a web
 * app context item.
 */
using DorvaLin.Core.Framework.WebApp.Context.Items;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.Framework.WebApp.Context {
    public interface IWebAppContextFactory {
        IWebAppContext Create(IFormViewModel formViewModel);

        IWebAppContextItem CreateItem(string name, Core.Framework.Context.Item.IContextItem contextItem);
    }
}
