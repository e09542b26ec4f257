/*
 * Declares two ways to show a dialog: from a title and text, or from a view model. Only the
 * asynchronous view-model overload returns a DialogResult.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Layout.Dialog
{
    public interface IDialogManager
    {

        void ShowDialog(string title, string text);
        Task ShowDialogAsync(string title, string text);

        void ShowDialog(DialogViewModel dialogViewModel);
        Task<DialogResult> ShowDialogAsync(DialogViewModel dialogViewModel);

    }
}
