/*
 * Defines an abstract base for content that gets injected into a web view model. Each instance
 * creates its own token when constructed, and subclasses supply InjectAsync.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Embedded
{
    internal abstract class WebUserContent : IWebUserContent
    {
#region Token
        public WebUserContentToken Token { get; }
        protected WebUserContent()
        {
            // The token class holds no data and does not override equality, so two tokens differ
            // only by reference.
            Token = new WebUserContentToken();
        }
#endregion

#region Injection
        public abstract Task InjectAsync(IWebViewModel webViewModel);
#endregion
    }

    public class WebUserContentToken
    {
        public WebUserContentToken()
        {

        }
    }
}
