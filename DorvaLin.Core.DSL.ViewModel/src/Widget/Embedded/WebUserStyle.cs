/*
 * Wraps a style string and, when injected, hands it to the view model's current content frame for
 * insertion.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Widget.Web;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Embedded
{
    internal class WebUserStyle : WebUserContent
    {
        private readonly string _style;

        internal WebUserStyle(string style)
        {
            _style = style;
        }

        public override async Task InjectAsync(IWebViewModel webViewModel)
        {
            var frameContent = webViewModel.Content;
            // A null content frame leaves nothing to style, so the call returns without injecting
            // anything.
            if (frameContent == null)
                return;

            // The style text is passed through unchanged.
            await frameContent.InjectStyleAsync(_style);
        }
    }
}
