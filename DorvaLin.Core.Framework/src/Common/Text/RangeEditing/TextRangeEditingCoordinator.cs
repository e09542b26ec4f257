/*
 * Keeps a text editor and an event listener in step. Insert and Delete change the editor's text
 * and cursor in code, then report exactly what changed. OnTextChanged and OnCursorPositionChanged
 * are called when the editor changes by itself; they work out the change by comparing against the
 * last text, cursor and selection state they saw. A suppression flag set around code-driven edits
 * stops OnTextChanged from reporting the same edit a second time. Dispose clears the editor and
 * listener, after which every public method does nothing.
 */
using System;
using System.Linq;
using VelreRa.Logging;

namespace DorvaLin.Core.Framework.Common.Text.RangeEditing
{
    public class TextRangeEditingCoordinator : IDisposable
    {
        protected static readonly ILogger Logger = LogManager.Get<TextRangeEditingCoordinator>();
        
        // ReSharper disable once SuggestBaseTypeForParameter
        private IInternalTextRangeEditor _editor;

        private ITextRangeEditorEventListener _eventListener;

        /// <summary>
        /// This is true only while ExecuteWithSuppressedEventsAndRaiseFollowupEvents runs its
        /// editor action, so a text-changed callback fired by SetText is recorded but not reported.
        /// </summary>
        private bool _eventListenerSuppressed;
        /// <summary>
        /// _previousText is updated only by OnTextChanged. The cursor and selection fields are
        /// updated only by OnCursorPositionChanged.
        /// </summary>
        private string _previousText;
        private int _previousCursorPosition;
        private bool _previousHasSelection;

        public TextRangeEditingCoordinator(IInternalTextRangeEditor editor,
            ITextRangeEditorEventListener eventListener)
        {
            _editor = editor;
            _eventListener = eventListener;

            // A null editor text is stored as empty, so the first diff always has a non-null base.
            _previousText = _editor.Text ?? string.Empty;
            _previousCursorPosition = _editor.CursorPosition;
            _previousHasSelection = _editor.HasSelection;
        }

        public void Insert(int position, string text)
        {
            if (_editor == null || string.IsNullOrEmpty(text))
                return;

            var originalText = _editor.Text ?? string.Empty;
            // The position is clamped to the range 0 to the text length. For "abc", position 7
            // becomes 3 (append) and -2 becomes 0.
            var insertPosition = Math.Max(0, Math.Min(position, originalText.Length));

            var originalCursorPosition = _editor.CursorPosition;
            var hasCursorPositionChanged = false;
            var cursorPosition = originalCursorPosition;
            // ReSharper disable once InvertIf
            if (insertPosition <= originalCursorPosition)
            {
                cursorPosition += text.Length;
                hasCursorPositionChanged = true;
            }

            ExecuteWithSuppressedEventsAndRaiseFollowupEvents(() =>
            {
                _editor.SetText(originalText.Insert(insertPosition, text));
                _editor.SetCursorPosition(cursorPosition);
            }, () =>
            {
                _eventListener?.OnTextInserted(_editor, insertPosition, text);

                if (hasCursorPositionChanged)
                    _eventListener?.OnCursorPositionChanged(_editor);
            });
        }

        public void Delete(int position, int length)
        {
            if (_editor == null || length <= 0)
                return;

            var originalText = _editor.Text;
            if (string.IsNullOrEmpty(originalText))
                return;

            // The range is clipped at zero: position -2 with length 5 becomes start 0, end 3. A
            // range lying wholly before zero (end equals start), or one starting at or past the
            // text end, deletes nothing.
            var deleteStart = Math.Max(position, 0);
            var deleteEnd = Math.Max(position + length, 0);
            if (deleteEnd == deleteStart || deleteStart >= originalText.Length)
                return;

            // The length is trimmed to the text end: in "abcdef", position 4 with length 10
            // deletes 2 characters.
            var deleteLength = Math.Min(deleteEnd - deleteStart, originalText.Length - deleteStart);

            var originalCursorPosition = _editor.CursorPosition;
            var hasCursorPositionChanged = false;
            var cursorPosition = originalCursorPosition;
            // ReSharper disable once InvertIf
            if (deleteStart < originalCursorPosition)
            {
                // A cursor inside the deleted range moves to its start, and one after it shifts
                // left. In "abcdef", deleting start 1 length 3: cursor 2 becomes max(1, -1) = 1,
                // and cursor 5 becomes 2.
                cursorPosition = Math.Max(deleteStart, originalCursorPosition - deleteLength);
                hasCursorPositionChanged = true;
            }

            ExecuteWithSuppressedEventsAndRaiseFollowupEvents(() =>
            {
                _editor.SetText(originalText.Remove(deleteStart, deleteLength));
                _editor.SetCursorPosition(cursorPosition);
            }, () =>
            {
                _eventListener?.OnTextDeleted(_editor, deleteStart, deleteLength);

                if (hasCursorPositionChanged)
                    _eventListener?.OnCursorPositionChanged(_editor);
            });
        }

        public void OnTextChanged()
        {
            if (_editor == null)
                return;
            
            var newText = _editor.Text ?? string.Empty;
            try
            {
                // The early return still runs the finally block, so _previousText follows the
                // editor even while edits are suppressed or no listener exists.
                if (_eventListenerSuppressed || _eventListener == null)
                    return;
                // The current cursor is passed so a typed insertion can be placed where it ended
                // rather than guessed from the text alone.
                var changes = CalculateTextChanges(_previousText, newText, _editor.CursorPosition);
                RaiseEvents(() =>
                {
                    // The deletion is reported before the insertion, so a full replacement arrives
                    // as "delete all" followed by "insert all".
                    if (changes.deletePosition.HasValue)
                        _eventListener.OnTextDeleted(_editor, changes.deletePosition.Value, changes.deleteLength);
                    if (changes.insertPosition.HasValue)
                        _eventListener.OnTextInserted(_editor, changes.insertPosition.Value, changes.insertedText);
                });
            }
            finally
            {
                _previousText = newText;
            }
        }

        /// <summary>
        /// Describes the change from previousText to newText as at most one deletion and one
        /// insertion. A null position means that kind of change did not happen.
        /// </summary>
        private static (int? deletePosition, int deleteLength, int? insertPosition, string insertedText)
            CalculateTextChanges(string previousText, string newText, int cursorPosition)
        {
            // Equal texts, or both empty, give the default tuple with both positions null, so no
            // event is raised.
            if (string.IsNullOrEmpty(previousText) && string.IsNullOrEmpty(newText) || previousText == newText)
                return default;

            if (string.IsNullOrEmpty(previousText))
                return (default, default, 0, newText);

            if (string.IsNullOrEmpty(newText))
                return (0, previousText.Length, default, default);

            // When the text got shorter, the code looks for one contiguous removed block; newText
            // is passed as the short text.
            if (previousText.Length > newText.Length &&
                TryCalculateDifference(newText, previousText, out var deletePosition, out var deleteLength))
                return (deletePosition, deleteLength, default, default);

            // ReSharper disable once InvertIf
            if (newText.Length > previousText.Length)
                if (TryCalculateInsertionAtPosition(
                        previousText,
                        newText,
                        cursorPosition,
                        out var insertPosition,
                        out var insertLength)
                    || TryCalculateDifference(
                        previousText,
                        newText,
                        out insertPosition,
                        out insertLength))
                    return (default, default, insertPosition, newText.Substring(insertPosition, insertLength));

            // When neither a single deletion nor a single insertion explains the change, the whole
            // old text is deleted and the whole new text inserted.
            return (0, previousText.Length, 0, newText);
        }

        /// <summary>
        /// Finds one contiguous block in longText whose removal leaves shortText. The checks go in
        /// order: prefix match (block at the end), suffix match (block at the start), then the
        /// common prefix plus common suffix must fill longText exactly. For "abef" in "abcdef":
        /// left overlap 2, difference 2, right overlap 2, total 6, so the position is 2.
        /// </summary>
        private static bool TryCalculateDifference(
            string shortText, string longText, out int differencePosition, out int differenceLength)
        {
            differencePosition = 0;

            differenceLength = longText.Length - shortText.Length;
            if (differenceLength <= 0)
            {
                differenceLength = 0;
                return false;
            }

            if (longText.StartsWith(shortText, StringComparison.Ordinal))
            {
                differencePosition = shortText.Length;
                return true;
            }

            if (longText.EndsWith(shortText, StringComparison.Ordinal))
            {
                differencePosition = 0;
                return true;
            }

            var leftOverlapLength = shortText.TakeWhile((c, i) => c == longText[i]).Count();
            var rightOverlapLength = shortText.Reverse().TakeWhile((c, i) =>
            {
                var longRightIndex = longText.Length - i - 1;
                // The right overlap may not reach into the left overlap, so a character is never
                // counted on both sides.
                return longRightIndex > leftOverlapLength && c == longText[longRightIndex];
            }).Count();
            if (leftOverlapLength + differenceLength + rightOverlapLength == longText.Length)
            {
                differencePosition = leftOverlapLength;
                return true;
            }

            differenceLength = 0;
            return false;
        }

        /// <summary>
        /// Checks whether newText equals previousText with lengthIncrease characters inserted so
        /// that the block ends at position. This is impossible when position is 0 or smaller, or
        /// less than the increase.
        /// </summary>
        private static bool TryCalculateInsertionAtPosition(
            string previousText, string newText, int position,
            out int insertedPosition, out int insertedLength)
        {
            insertedPosition = 0;
            insertedLength = 0;
            if (position <= 0)
                return false;

            var lengthIncrease = newText.Length - previousText.Length;
            if (lengthIncrease <= 0 || lengthIncrease > position)
                return false;

            for (var previousIndex = 0; previousIndex < previousText.Length; previousIndex++)
            {
                // Characters before the block map one to one; later characters are shifted right
                // by the increase.
                var newIndex = previousIndex < position - lengthIncrease ? previousIndex : previousIndex + lengthIncrease;
                if (newText[newIndex] != previousText[previousIndex])
                    return false;
            }

            insertedPosition = position - lengthIncrease;
            insertedLength = lengthIncrease;
            return true;
        }

        public void OnCursorPositionChanged()
        {
            if (_editor == null)
                return;
            
            var newCursorPosition = _editor.CursorPosition;
            var newHasSelection = _editor.HasSelection;
            try
            {
                // The event fires only when the cursor moved or the selection appeared or
                // vanished. The finally block records the new state either way.
                if (_previousCursorPosition != newCursorPosition || _previousHasSelection != newHasSelection)
                {
                    RaiseEvents(() => { _eventListener.OnCursorPositionChanged(_editor); });
                }
            }
            finally
            {
                _previousCursorPosition = newCursorPosition;
                _previousHasSelection = newHasSelection;
            }
        }

        public void OnFocused()
        {
            RaiseEvents(() => { _eventListener.OnFocused(_editor); });
        }

        public void OnUnfocused()
        {
            RaiseEvents(() => { _eventListener.OnUnfocused(_editor); });
        }

        /// <summary>
        /// Follow-up events run in finally, after the flag is cleared, so they are raised even when
        /// the editor action threw and was logged.
        /// </summary>
        private void ExecuteWithSuppressedEventsAndRaiseFollowupEvents(
            Action editorAction, Action followupEventAction)
        {
            try
            {
                _eventListenerSuppressed = true;
                editorAction();
            }
            catch (Exception ex)
            {
                Logger.Error("Failed executing editor action.", ex);
            }
            finally
            {
                _eventListenerSuppressed = false;
                RaiseEvents(followupEventAction);
            }
        }

        /// <summary>
        /// Does nothing after disposal or without a listener. A listener exception is logged and
        /// not rethrown, but it skips any later events in the same action.
        /// </summary>
        private void RaiseEvents(Action eventAction)
        {
            if (_editor == null || _eventListener == null)
                return;
            
            try
            {
                eventAction();
            }
            catch (Exception ex)
            {
                Logger.Error("Failed raising editor events.", ex);
            }
        }

        /// <summary>
        /// After this, Insert, Delete and the On* methods all return without touching the editor or
        /// listener.
        /// </summary>
        public void Dispose()
        {
            _editor = null;
            _eventListener = null;
        }
    }
}
