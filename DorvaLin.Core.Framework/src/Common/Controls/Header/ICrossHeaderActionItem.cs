/*
 * A header action item is an action item that also has a read-only accessibility identifier
 * string.
 */
using DorvaLin.Core.Framework.Common.Controls.Base;

namespace DorvaLin.Core.Framework.Common.Controls.Header
{
    public interface ICrossHeaderActionItem : ICrossActionItem
    {
        string AccessibilityId { get; }
    }
}
