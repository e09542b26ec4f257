/*
 * A save exception that carries a settable message to show.
 */
namespace DorvaLin.Core.Framework.Data.Saver
{
    public class DataObjectUnavailableAfterSavingException : SaveException
    {
        public string ErrorMessageToDisplay { get; set; }
    }
}
