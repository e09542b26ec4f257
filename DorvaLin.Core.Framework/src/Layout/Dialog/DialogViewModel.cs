/*
 * Holds a dialog's fixed title and text plus three optional actions; only code in this assembly,
 * such as DialogBuilder, can create it or set the actions, and a null title or text becomes an
 * empty string.
 */
namespace DorvaLin.Core.Framework.Layout.Dialog
{
    public sealed class DialogViewModel
    {
        public string Title { get; }
        public string Text { get; }

        public DialogActionViewModel PositiveAction { get; internal set; }
        public DialogActionViewModel NeutralAction { get; internal set; }
        public DialogActionViewModel NegativeAction { get; internal set; }

        internal DialogViewModel(string title, string text)
        {
            Title = title ?? string.Empty;
            Text = text ?? string.Empty;
        }
    }
}
