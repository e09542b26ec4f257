/*
 * Assembles a DialogViewModel fluently: CreateDialog stores title and text, each With*Action
 * method fills one of three slots and returns the same builder, and Build copies the slots into
 * the view model. Each slot accepts an ICommand, an Action wrapped in SimpleCommand, or a
 * Func<Task> wrapped in AsyncCommand. Calling a slot method again replaces what that slot held.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Core.Framework.Layout.Dialog
{
    public class DialogBuilder
    {
        private readonly string _title;
        private readonly string _text;

        private DialogActionViewModel _positiveAction;
        private DialogActionViewModel _neutralAction;
        private DialogActionViewModel _negativeAction;

        /// <summary>
        /// The constructor is private, so instances come only from CreateDialog; a null title or
        /// text is stored as an empty string.
        /// </summary>
        private DialogBuilder(string title, string text)
        {
            _title = title ?? string.Empty;
            _text = text ?? string.Empty;
        }

        public static DialogBuilder CreateDialog(string title, string text) => new DialogBuilder(title, text);

        /// <summary>
        /// With only a label the command stays null, and DialogActionViewModel swaps in a no-op
        /// command, so the button just yields its DialogResult.
        /// </summary>
        public DialogBuilder WithPositiveAction(string label, ICommand command = null)
        {
            _positiveAction = new DialogActionViewModel(label, command, DialogResult.Positive);
            return this;
        }

        public DialogBuilder WithPositiveAction(string label, Action action)
        {
            _positiveAction = new DialogActionViewModel(label, new SimpleCommand(action), DialogResult.Positive);
            return this;
        }

        public DialogBuilder WithPositiveAction(string label, Func<Task> action)
        {
            _positiveAction = new DialogActionViewModel(label, new AsyncCommand(action), DialogResult.Positive);
            return this;
        }

        public DialogBuilder WithNeutralAction(string label, ICommand command = null)
        {
            _neutralAction = new DialogActionViewModel(label, command, DialogResult.Neutral);
            return this;
        }

        public DialogBuilder WithNeutralAction(string label, Action action)
        {
            _neutralAction = new DialogActionViewModel(label, new SimpleCommand(action), DialogResult.Neutral);
            return this;
        }

        public DialogBuilder WithNeutralAction(string label, Func<Task> action)
        {
            _neutralAction = new DialogActionViewModel(label, new AsyncCommand(action), DialogResult.Neutral);
            return this;
        }

        public DialogBuilder WithNegativeAction(string label, ICommand command = null)
        {
            _negativeAction = new DialogActionViewModel(label, command, DialogResult.Negative);
            return this;
        }

        public DialogBuilder WithNegativeAction(string label, Action action)
        {
            _negativeAction = new DialogActionViewModel(label, new SimpleCommand(action), DialogResult.Negative);
            return this;
        }

        public DialogBuilder WithNegativeAction(string label, Func<Task> action)
        {
            _negativeAction = new DialogActionViewModel(label, new AsyncCommand(action), DialogResult.Negative);
            return this;
        }

        public DialogViewModel Build()
        {
            // A dialog with no actions gets a single positive OK button. This changes the builder
            // itself, so a later Build on the same instance keeps that button.
            if (_positiveAction == null && _neutralAction == null && _negativeAction == null)
                WithPositiveAction(Strings.DialogOkButtonText);

            // Slots never set stay null, so calling only WithNegativeAction leaves PositiveAction
            // and NeutralAction null.
            return new DialogViewModel(_title, _text)
            {
                PositiveAction = _positiveAction,
                NeutralAction = _neutralAction,
                NegativeAction = _negativeAction
            };
        }
    }
}
