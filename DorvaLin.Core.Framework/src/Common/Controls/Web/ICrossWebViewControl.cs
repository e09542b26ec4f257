/*
 * Web view control navigated through a settable Uri and linked to an IWebViewChannel. It can stop,
 * reload, run or evaluate scripts and request input focus.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Web.Interop;

namespace DorvaLin.Core.Framework.Common.Controls.Web
{
    public interface ICrossWebViewControl : ICrossControl
    {
        System.Uri Uri { get; set; }

        IWebViewChannel Channel { get; set; }

        bool OpenLinksExternally { get; set; }

        void Stop();
        void Reload();

        Task ExecuteScriptAsync(string script);
        /// <summary>
        /// EvaluateScriptAsync&lt;T&gt; hands back the script result as T, while ExecuteScriptAsync
        /// returns a plain Task with no value.
        /// </summary>
        Task<T> EvaluateScriptAsync<T>(string script);

        void RequestInputFocus();
    }
}
