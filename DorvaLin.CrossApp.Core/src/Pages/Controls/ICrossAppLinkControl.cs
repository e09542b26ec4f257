/*
 * Link control with a settable caption and ICommand, the same shape as the button control.
 */
using System.Windows.Input;
using DorvaLin.Core.Framework.Common.Controls;

namespace DorvaLin.CrossApp.Core.Pages.Controls
{
    public interface ICrossAppLinkControl : ICrossAppControl, ICrossControl
    {
        string Caption { get; set; }

        ICommand Command { get; set; }
    }
}
