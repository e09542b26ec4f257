/*
 * Toolbar action item with a settable Active flag holding its toggle state.
 */
using DorvaLin.Core.Framework.Common.Controls.Base;

namespace DorvaLin.Core.Framework.Common.Controls.Toolbar
{
    public interface ICrossToolbarToggleItem : ICrossToolbarActionItem, ICrossActionItem
    {
        bool Active { get; set; }
    }
}
