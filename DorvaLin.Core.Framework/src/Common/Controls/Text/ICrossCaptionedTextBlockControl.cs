/*
 * Text block paired with a caption, with a settable Multiline switch.
 */
namespace DorvaLin.Core.Framework.Common.Controls.Text
{
    public interface ICrossCaptionedTextBlockControl : ICrossControl
    {
        string Caption { get; set; }
        string Text { get; set; }
        bool Multiline { get; set; }
    }
}
