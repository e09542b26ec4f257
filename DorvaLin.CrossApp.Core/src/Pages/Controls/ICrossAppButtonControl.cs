/*
 * Button control with a settable caption and the ICommand it runs.
 */
using System.Windows.Input;
using DorvaLin.Core.Framework.Common.Controls;

namespace DorvaLin.CrossApp.Core.Pages.Controls
{
    public interface ICrossAppButtonControl : ICrossAppControl, ICrossControl
    {
        string Caption { get; set; }

        ICommand Command { get; set; }
    }
}
