/*
 * Header action item that carries a settable text caption.
 */
using DorvaLin.Core.Framework.Common.Controls.Base;

namespace DorvaLin.Core.Framework.Common.Controls.Header
{
    public interface ICrossHeaderTextActionItem : ICrossHeaderActionItem, ICrossActionItem
    {
        string Caption { get; set; }
    }
}
