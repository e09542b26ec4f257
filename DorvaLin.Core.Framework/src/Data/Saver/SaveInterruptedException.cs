namespace DorvaLin.Core.Framework.Data.Saver
{
    /// <summary>
    /// A save was stopped on purpose before it finished (for example the user cancelled a question
    /// asked during saving); nothing failed, so no error is shown for it.
    /// </summary>
    public class SaveInterruptedException : SaveException
    {
    }
}
