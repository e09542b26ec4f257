/*
 * Text block control with settable text and a Multiline switch.
 */
namespace DorvaLin.Core.Framework.Common.Controls.Text
{
    public interface ICrossTextBlockControl : ICrossControl
    {
        string Text { get; set; }
        bool Multiline { get; set; }
    }
}
