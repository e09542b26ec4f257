/*
 * Backend error with a fixed message saying a formatted note cannot be saved offline.
 */
namespace LorleRix.Backend.Interface.Http.Exception
{
    public class FormattedNoteEditNotPossibleException : BackendException
    {
        public FormattedNoteEditNotPossibleException() : base("You cannot save formatted note offline")
        {
        }
    }
}
