/*
 * Toolbar item that runs an action and shows a settable icon.
 */
using DorvaLin.Core.Framework.Common.Controls.Base;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.Framework.Common.Controls.Toolbar
{
    public interface ICrossToolbarActionItem : ICrossToolbarItem, ICrossActionItem
    {
        ICrossImage Icon { get; set; }
    }
}
