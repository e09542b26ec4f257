/*
 * Wraps a JavaScript string and, when injected, runs it in the view model's current content frame.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Widget.Web;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Embedded
{
    internal class WebUserScript : WebUserContent
    {
        private readonly string _script;

        internal WebUserScript(string script)
        {
            _script = script;
        }

        public override async Task InjectAsync(IWebViewModel webViewModel)
        {
            var frameContent = webViewModel.Content;
            // With no content loaded, injection is skipped silently and the task completes without
            // running the script.
            if (frameContent == null)
                return;
            
            await frameContent.ExecuteJavaScript(_script);
        }
    }
}
