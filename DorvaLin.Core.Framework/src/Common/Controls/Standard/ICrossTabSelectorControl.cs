/*
 * Tab strip whose read-only tab titles grow only through AddTab, with a settable integer
 * SelectedTab and a SelectedTabChanged event.
 */
using System;
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Common.Controls.Standard
{
    public interface ICrossTabSelectorControl : ICrossControl
    {
        IReadOnlyList<string> Tabs { get; }

        event EventHandler SelectedTabChanged;

        int SelectedTab { get; set; }

        void AddTab(string title);
    }
}
