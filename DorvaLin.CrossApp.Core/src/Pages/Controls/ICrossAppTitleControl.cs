/*
 * Title control whose only member is a settable Text.
 */
using DorvaLin.Core.Framework.Common.Controls;

namespace DorvaLin.CrossApp.Core.Pages.Controls
{
    public interface ICrossAppTitleControl : ICrossAppControl, ICrossControl
    {
        string Text { get; set; }
    }
}
