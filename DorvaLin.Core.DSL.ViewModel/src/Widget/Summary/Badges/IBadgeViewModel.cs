/*
 * Badge widget showing text on a background color, raising Changed to notify listeners.
 */
using DorvaLin.Core.Framework.Widget;
using System;
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Summary.Badges
{
    public interface IBadgeViewModel : IWidgetViewModel
    {
        string Text { get; }
        Color BackgroundColor { get; }

        event EventHandler Changed;
    }
}
