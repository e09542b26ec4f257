using DorvaLin.Core.Framework.Common.Controls.Base;

namespace DorvaLin.Core.Framework.Common.Controls.Header
{
    /// <summary>
    /// The header's default action (e.g. "Save"), shown as a captioned button.
    /// </summary>
    public interface ICrossHeaderDefaultActionItem : ICrossHeaderActionItem, ICrossActionItem
    {
        string Caption { get; set; }
    }
}
