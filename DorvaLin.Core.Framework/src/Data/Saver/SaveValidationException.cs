namespace DorvaLin.Core.Framework.Data.Saver
{
    /// <summary>
    /// A save was refused because the data object failed a validation rule (thrown by data object
    /// listeners and save handlers); the message is the text shown to the user.
    /// </summary>
    public class SaveValidationException : SaveException
    {
        public SaveValidationException(string message)
            : base(message)
        {
        }
    }
}
