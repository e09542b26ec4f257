/*
 * Password input exposing the password text, an error flag and a visibility toggle label, with
 * PasswordChanged and Finished events.
 */
using System;
using DorvaLin.Core.Framework.Common.Controls;

namespace DorvaLin.CrossApp.Core.Pages.Controls
{
    public interface ICrossAppPasswordInputControl : ICrossAppControl, ICrossControl
    {
        string Password { get; set; }

        event EventHandler PasswordChanged;

        event EventHandler Finished;

        bool HasError { get; set; }

        string TogglePasswordVisibilityLabel { get; set; }
    }
}
