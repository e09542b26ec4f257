/*
 * Receives editor callbacks for inserted and deleted text, cursor moves and focus changes. Every
 * callback passes the editor, so one listener can serve several editors. Deletions report only the
 * position and length, not the removed text.
 */
namespace DorvaLin.Core.Framework.Common.Text.RangeEditing
{
    public interface ITextRangeEditorEventListener
    {
        void OnTextInserted(ITextRangeEditor editor, int insertPosition, string insertedText);
        void OnTextDeleted(ITextRangeEditor editor, int deletePosition, int deletedTextLength);
        void OnCursorPositionChanged(ITextRangeEditor editor);

        void OnFocused(ITextRangeEditor editor);
        void OnUnfocused(ITextRangeEditor editor);
    }
}
