/*
 * Header action item shown with a settable icon; listing ICrossActionItem again adds nothing,
 * since ICrossHeaderActionItem already extends it.
 */
using DorvaLin.Core.Framework.Common.Controls.Base;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.Framework.Common.Controls.Header
{
    public interface ICrossHeaderIconActionItem : ICrossHeaderActionItem, ICrossActionItem
    {
        ICrossImage Icon { get; set; }
    }
}
