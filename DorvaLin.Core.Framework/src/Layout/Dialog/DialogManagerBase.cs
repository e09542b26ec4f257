/*
 * Base for dialog managers: the title/text overloads build a default dialog with one OK button,
 * and the synchronous ShowDialog methods pass the async call to the cross dispatcher without
 * awaiting it.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Interface;

namespace DorvaLin.Core.Framework.Layout.Dialog
{
    public abstract class DialogManagerBase : IDialogManager
    {
        private readonly ICrossDispatcher _crossDispatcher;

        protected DialogManagerBase(ICrossDispatcher crossDispatcher)
        {
            _crossDispatcher = crossDispatcher;
        }

        public void ShowDialog(string title, string text) =>
            _crossDispatcher.ExecuteAndForget(() => ShowDialogAsync(title, text));

        public async Task ShowDialogAsync(string title, string text)
        {
            var dialog = DialogBuilder
                .CreateDialog(title, text)
                .Build();
            await ShowDialogAsync(dialog);
        }

        public void ShowDialog(DialogViewModel dialogViewModel) =>
            _crossDispatcher.ExecuteAndForget(() => ShowDialogAsync(dialogViewModel));

        /// <summary>
        /// Subclasses display the dialog and return the chosen DialogResult; the synchronous and
        /// title/text overloads discard that result.
        /// </summary>
        public abstract Task<DialogResult> ShowDialogAsync(DialogViewModel dialogViewModel);
    }
}
