/*
 * Carries the id of a single dialog action as a dialog's result.
 */
namespace DorvaLin.Core.Framework.WebApp.Dialog
{
    public class WebAppDialogResult
    {
        public string ActionId { get; }

        public WebAppDialogResult(string actionId)
        {
            this.ActionId = actionId;
        }
    }
}
