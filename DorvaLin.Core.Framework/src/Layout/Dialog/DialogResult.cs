/*
 * Lists the ways a dialog can end. None is the first member, so it is the default value.
 */
namespace DorvaLin.Core.Framework.Layout.Dialog
{
    public enum DialogResult
    {

        None,

        Positive,
        Neutral,
        Negative,

    }
}
