/*
 * Page built from controls: CreateContent yields them, DefaultFocusedControl names the one to
 * focus, and OnShown follows display.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Pages;

namespace DorvaLin.CrossApp.Core.Pages
{
    public interface ICrossAppControlPage : ICrossPage, IBaseViewModel
    {
        ICrossControl DefaultFocusedControl { get; }

        IEnumerable<ICrossControl> CreateContent();

        void OnShown();
    }
}
