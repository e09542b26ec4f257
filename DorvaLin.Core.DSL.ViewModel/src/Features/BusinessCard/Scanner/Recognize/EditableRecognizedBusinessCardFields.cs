/*
 * Mutable subclass of RecognizedBusinessCardFields that changes the inherited Values map and
 * NotesList. Setting a name twice keeps the last value, and note indexes outside the list's range
 * are ignored.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Recognize
{
	public class EditableRecognizedBusinessCardFields : RecognizedBusinessCardFields
	{
		public void SetField(string fieldName, string value)
		{
			Values[fieldName] = value;
		}

		public void RemoveField(string fieldName)
		{
			Values.Remove(fieldName);
		}

		public void AddNotes(IEnumerable<string> notes)
		{
			NotesList.AddRange(notes);
		}

		public void RemoveNote(int noteIndex)
		{
			if (noteIndex >= 0 && noteIndex < NotesList.Count)
			{
				NotesList.RemoveAt(noteIndex);
			}
		}
	}
}
