/*
 * Signature for handlers told that a text value's content changed.
 */
namespace DorvaLin.Core.Framework.Data.Text
{
    public delegate void TextValueContentChangedEventHandler(object sender, TextValueContentChangedEventArgs eventArgs);
}
