/*
 * Lists the document actions open, edit and check in.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Document
{
    public enum DocumentAction
    {
        Open,
        Edit,
        CheckIn
    }
}
