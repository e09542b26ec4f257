/*
 * Title control that pairs a settable Text with a settable ICrossImage icon.
 */
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.CrossApp.Core.Pages.Controls
{
    public interface ICrossAppTitleWithIconControl : ICrossAppControl, ICrossControl
    {
        ICrossImage Icon { get; set; }

        string Text { get; set; }
    }
}
