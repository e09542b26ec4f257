/*
 * Label control extended with a settable icon; ICrossControl is already inherited through
 * ICrossLabelControl.
 */
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.Framework.Common.Controls.Text
{
    public interface ICrossIconLabelControl : ICrossLabelControl, ICrossControl
    {
        ICrossImage Icon { get; set; }
    }
}
