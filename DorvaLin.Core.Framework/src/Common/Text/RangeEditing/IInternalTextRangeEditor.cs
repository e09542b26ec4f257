/*
 * Text range editor whose text and cursor position can also be set directly.
 */
namespace DorvaLin.Core.Framework.Common.Text.RangeEditing
{
    public interface IInternalTextRangeEditor : ITextRangeEditor
    {
        void SetText(string text);
        void SetCursorPosition(int position);
    }
}
