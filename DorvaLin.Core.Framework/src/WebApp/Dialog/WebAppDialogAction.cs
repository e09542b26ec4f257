/*
 * Immutable description of one action a dialog offers: an identifier, the caption to show, and
 * whether it is the primary choice, all fixed by the constructor.
 */
namespace DorvaLin.Core.Framework.WebApp.Dialog
{
    public class WebAppDialogAction
    {
        #region Construction 

        public WebAppDialogAction(string id, string caption, bool primary)
        {
            Id = id;
            Caption = caption;
            Primary = primary;
        }

        #endregion

        #region Properties

        public string Id { get; }
        public string Caption { get; }
        public bool Primary { get; }

        #endregion
    }
}
