/*
 * Declares an item that raises an event when its size changes.
 */
using System;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Header
{
    public interface IDefaultHeaderDynamicSizedItem
    {
        event EventHandler ItemSizeChanged;
    }
}
