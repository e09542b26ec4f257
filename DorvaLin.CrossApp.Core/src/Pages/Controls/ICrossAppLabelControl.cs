/*
 * Label control with settable text, text Color and CrossFont.
 */
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Drawing;

namespace DorvaLin.CrossApp.Core.Pages.Controls
{
    public interface ICrossAppLabelControl : ICrossAppControl, ICrossControl
    {
        string Text { get; set; }

        Color TextColor { get; set; }

        CrossFont Font { get; set; }
    }
}
