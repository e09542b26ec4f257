/*
 * Message block with a title, message text, icon, message font size, background colour, DSL
 * MessageBlockLevel and a Dismissable flag, all of them settable.
 */
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.DSL.Model.Widget.Definition.Internal;

namespace DorvaLin.Core.Framework.Common.Controls.Text
{
    public interface ICrossMessageControl : ICrossControl
    {
        string Title { get; set; }

        string Message { get; set; }
        ICrossImage Icon { get; set; }
        /// <summary>
        /// CrossFontSize members have the explicit values Tiny 12, Small 14, Normal 18 and Large
        /// 22, so casting one to int gives that number.
        /// </summary>
        CrossFontSize MessageFontSize { get; set; }

        Color BackgroundColor { get; set; }

        MessageBlockLevel Level { get; set; }

        bool Dismissable { get; set; }
    }
}
