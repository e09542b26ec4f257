/*
 * Dropdown showing a caption and a current value string, with an Enabled switch and a Tapped event
 * but no list of choices.
 */
using System;

namespace DorvaLin.Core.Framework.Common.Controls.Standard
{
    public interface ICrossDropdownControl : ICrossControl
    {
        bool Enabled { get; set; }

        string Caption { get; set; }
        string Value { get; set; }

        event EventHandler Tapped;
    }
}
