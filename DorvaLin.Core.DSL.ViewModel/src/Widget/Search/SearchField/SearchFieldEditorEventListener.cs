/*
 * Turns text-editor events into hashtag search notifications: on insertion, deletion, cursor
 * movement and focus it finds the "#"-prefixed word under the cursor and reports it through the
 * three delegates given at construction. A word counts only if it starts with "#", sits after a
 * space or at the start of the text, and ends at a space or the end of the text. Typing a space
 * right after such a word reports it as finished instead. Losing focus finishes any word under the
 * cursor and then resets.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Text.RangeEditing;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Search.SearchField
{
	public class SearchFieldEditorEventListener : ITextRangeEditorEventListener
	{
		/// <summary>
		/// Word separators; a comma ends a word but never makes it a valid tag.
		/// </summary>
		private static readonly HashSet<char> InvalidTagChars = new HashSet<char> {' ', ','};


		public delegate void TagSearchTermChangedDelegate(ITextRangeEditor editor, string tagSearchTerm, int startIndex, int endIndex);

		public delegate void TagSearchTermFinishedDelegate(ITextRangeEditor editor, string tagSearchTerm, out bool tagAddedToSearch);

		public delegate void TagSearchTermResetDelegate();

		private readonly TagSearchTermChangedDelegate _tagSearchTermChangedDelegate;
		private readonly TagSearchTermFinishedDelegate _tagSearchTermFinishedDelegate;
		private readonly TagSearchTermResetDelegate _tagSearchTermReset;

		/// <summary>
		/// Cursor position recorded after a text change, so the cursor event that follows it at the
		/// same spot is not handled a second time.
		/// </summary>
		private int? _textChangeCursorPosition;


		public SearchFieldEditorEventListener(TagSearchTermChangedDelegate tagSearchTermChangedDelegate, TagSearchTermFinishedDelegate tagSearchTermFinishedDelegate, TagSearchTermResetDelegate tagSearchTermReset)
		{
			_tagSearchTermChangedDelegate = tagSearchTermChangedDelegate;
			_tagSearchTermFinishedDelegate = tagSearchTermFinishedDelegate;
			_tagSearchTermReset = tagSearchTermReset;
		}


		public void OnTextInserted(ITextRangeEditor editor, int insertPosition, string insertedText)
		{
			if (!editor.Focused)
			{
				return;
			}

			string searchedTag;
			int startIndex;
			int endIndex;

			// Only a single typed space ends a tag; the space sits at insertPosition, so the word
			// found there ends exactly at it.
			if (insertPosition > 0 && insertedText == " " && TryGetTagAtPosition(editor, insertPosition, out searchedTag, out startIndex, out endIndex))
			{
				bool tagAdded;
				NotifyTagSearchTermFinished(editor, searchedTag, out tagAdded);
				if (tagAdded)
				{
					// The tag starts at insertPosition minus tag length minus one, so this removes
					// its "#". Example: "a #red " with the space at 6 deletes index 6-3-1=2.
					editor.Delete(insertPosition - searchedTag.Length - 1, 1);
					return;
				}
			}

			_textChangeCursorPosition = editor.CursorPosition;
			HandleChangedInput(editor);
		}

		public void OnTextDeleted(ITextRangeEditor editor, int deletePosition, int deletedTextLength)
		{
			if (!editor.Focused)
			{
				return;
			}

			_textChangeCursorPosition = editor.CursorPosition;
			HandleChangedInput(editor);
		}

		public void OnCursorPositionChanged(ITextRangeEditor editor)
		{
			if (!editor.Focused)
			{
				return;
			}

			if (_textChangeCursorPosition.HasValue)
			{
				// True when the cursor stayed where the text change left it; the field is cleared
				// either way so only one event is skipped.
				bool cursorMoved = editor.CursorPosition == _textChangeCursorPosition;
				_textChangeCursorPosition = null;
				if (cursorMoved)
				{
					return;
				}
			}

			HandleChangedInput(editor);
		}

		public void OnFocused(ITextRangeEditor editor)
		{
			HandleChangedInput(editor);
		}

		public void OnUnfocused(ITextRangeEditor editor)
		{
			_textChangeCursorPosition = null;

			string tag;
			int startIndex;
			int endIndex;
			if (TryGetCurrentlyEditedTag(editor, out tag, out startIndex, out endIndex))
			{
				bool tagAdded;
				// Whether the tag was added is not used; the reset below runs in every case.
				NotifyTagSearchTermFinished(editor, tag, out tagAdded);
			}
			NotifyTagSearchTermReset();
		}

		private void HandleChangedInput(ITextRangeEditor editor)
		{
			string tag;
			int startIndex;
			int endIndex;

			if (!TryGetCurrentlyEditedTag(editor, out tag, out startIndex, out endIndex))
			{
				NotifyTagSearchTermReset();
				return;
			}

			NotifyEditedTagSearchTerm(editor, tag, startIndex, endIndex);
		}

		private void NotifyEditedTagSearchTerm(ITextRangeEditor editor, string tag, int startIndex, int endIndex)
		{
			_tagSearchTermChangedDelegate?.Invoke(editor, tag, startIndex, endIndex);
		}

		private void NotifyTagSearchTermFinished(ITextRangeEditor editor, string tag, out bool tagAdded)
		{
			// Stays false when no finished delegate was given.
			tagAdded = false;
			_tagSearchTermFinishedDelegate?.Invoke(editor, tag, out tagAdded);
		}

		private void NotifyTagSearchTermReset()
		{
			_tagSearchTermReset?.Invoke();
		}

		private bool TryGetCurrentlyEditedTag(ITextRangeEditor editor, out string tag, out int startIndex, out int endIndex)
		{
			return TryGetTagAtPosition(editor, editor.CursorPosition, out tag, out startIndex, out endIndex);
		}

		private bool TryGetTagAtPosition(ITextRangeEditor editor, int position, out string tag, out int startIndex, out int endIndex)
		{
			string text = editor.Text;

			tag = string.Empty;
			startIndex = 0;
			endIndex = 0;

			// Position 0 has no character before it, so no tag can be under the cursor there.
			if (editor.HasSelection || position < 1 || position > text.Length)
			{
				return false;
			}

			startIndex = position;
			while (startIndex > 0 && !InvalidTagChars.Contains(text[startIndex - 1]))
			{
				startIndex--;
			}
			// Fails when no character precedes the cursor within the word, when the word does not
			// start with "#", or when a comma comes before it.
			if (startIndex == position || startIndex == text.Length || text[startIndex] != '#' || startIndex > 0 && text[startIndex - 1] != ' ')
			{
				return false;
			}

			endIndex = position;
			while (endIndex < text.Length && !InvalidTagChars.Contains(text[endIndex]))
			{
				endIndex++;
			}
			// A word ending at a comma is rejected.
			if (endIndex != text.Length && text[endIndex] != ' ')
			{
				return false;
			}

			// The "#" is dropped. Example: "a #red" at position 6 gives start 2, end 6, tag "red".
			tag = text.Substring(startIndex + 1, endIndex - (startIndex + 1));
			return true;
		}
	}
}
