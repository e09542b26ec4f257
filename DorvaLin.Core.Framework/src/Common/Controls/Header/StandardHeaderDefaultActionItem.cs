using System;

namespace DorvaLin.Core.Framework.Common.Controls.Header
{
    /// <summary>
    /// The header's default action shown as a captioned button (e.g. "Save") that runs the given action.
    /// </summary>
    public class StandardHeaderDefaultActionItem : StandardHeaderTextActionItem, ICrossHeaderDefaultActionItem
    {
        public StandardHeaderDefaultActionItem(string caption, Action action) : base(caption, action)
        {
        }
    }
}
