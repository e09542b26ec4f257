using System;

namespace DorvaLin.Core.DSL.ViewModel.Service.AddressDuplicateCheck
{
    /// <summary>
    /// Exception class for Duplicate Check service along with display message property  
    /// </summary>
    public class DuplicateCheckException : Exception
    {
        /// <summary>
        /// Display message to UI for user feedback
        /// </summary>
        public string DisplayMessage { get; }

        /// <summary>
        /// Overload constructor for duplicate exception 
        /// </summary>
        public DuplicateCheckException(string displayMessage)
            : this(displayMessage, null)
        {
        }

        /// <summary>
        /// Constructor for Duplicate exception with base class constructor definition 
        /// </summary>
        public DuplicateCheckException(string displayMessage, Exception innerException)
            : base("Duplicate check failed", innerException)
        {
            // Message is always the fixed text "Duplicate check failed", so the UI must read
            // DisplayMessage for user feedback. It is stored as given, with no null or empty
            // check.
            DisplayMessage = displayMessage;
        }
    }
}
