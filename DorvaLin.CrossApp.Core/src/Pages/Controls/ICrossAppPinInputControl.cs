/*
 * PIN input with a settable PIN, enabled and error flags, a PinChanged event, and a focus request.
 */
using System;
using DorvaLin.Core.Framework.Common.Controls;

namespace DorvaLin.CrossApp.Core.Pages.Controls
{
    public interface ICrossAppPinInputControl : ICrossAppControl, ICrossControl
    {
        string Pin { get; set; }

        event EventHandler PinChanged;

        bool Enabled { get; set; }

        bool HasError { get; set; }

        void RequestFocus();
    }
}
