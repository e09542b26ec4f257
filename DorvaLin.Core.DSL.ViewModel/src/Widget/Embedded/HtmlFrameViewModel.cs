/*
 * Derives a URL from the definition's URL, its input fields and the context, and sets it through
 * the base web view model when content is initialized.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Widget.Definition.Embedded;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Common.Web.Security;
using DorvaLin.Core.Framework.Context;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Embedded
{
    public sealed class HtmlFrameViewModel : WebViewModelBase<IUrlTemplateComponentDefinition>, IHtmlFrameViewModel
    {
        /// <summary>
        /// Fixed to false for every instance.
        /// </summary>
        public bool JavaScriptEnabled => false;

        public WebViewUrlInterceptor UrlInterceptor => null;

        public HtmlFrameViewModel(IWebViewSecurityProvider webViewSecurityProvider, IMainThreadDispatcher mainThreadDispatcher) :
            base(webViewSecurityProvider, mainThreadDispatcher)
        {
        }

        protected override Task InitializeContentAsync(IContext context)
        {
            // The definition's URL, its input fields and the current context together produce the
            // URL to show.
            var url = ReplaceInputFieldsInUrl(Definition.Url, Definition.InputFields, context);

            SetUrl(url);
            // Nothing here is awaited, so an already completed task is returned.
            return Task.CompletedTask;
        }
    }
}
