/*
 * Labelled checkbox whose Checked flag is paired with a CheckedStateChanged event that carries
 * plain EventArgs.
 */
using System;

namespace DorvaLin.Core.Framework.Common.Controls.Standard
{
    public interface ICrossCheckboxControl : ICrossControl
    {
        string Label { get; set; }
        bool Checked { get; set; }

        event EventHandler CheckedStateChanged;
    }
}
