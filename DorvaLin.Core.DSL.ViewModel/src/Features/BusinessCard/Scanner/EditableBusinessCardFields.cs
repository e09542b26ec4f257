/*
 * Adds mutating operations to business card fields. Setting a field replaces any earlier value for
 * that key, and removing an absent field does nothing. Notes are appended in the given order, and
 * removing a note at an out-of-range index is ignored.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner
{
    public class EditableBusinessCardFields : BusinessCardFields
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
