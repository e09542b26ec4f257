/*
 * Popup content that exposes, as Page, the page it shows.
 */
using DorvaLin.Core.Framework.Common.Pages;

namespace DorvaLin.Core.Framework.Layout.Popup
{
    public interface IPagePopupContent : IPopupContent
    {

        ICrossPageWithControlContent Page { get; }

    }
}
