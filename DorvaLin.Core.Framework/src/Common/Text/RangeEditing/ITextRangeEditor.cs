/*
 * Editable text exposing its text, focus, cursor and selection state, with insert and delete by
 * position.
 */
namespace DorvaLin.Core.Framework.Common.Text.RangeEditing
{
    public interface ITextRangeEditor
    {
        string Text { get; }
        bool Focused { get; }

        int CursorPosition { get; }
        bool HasSelection { get; }

        void Insert(int position, string text);
        void Delete(int position, int length);
    }
}
