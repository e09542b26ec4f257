/*
 * Builds an AlertDialog whose buttons run view-model commands, and records in Result which kind of
 * button ended it. Each option passed to SetOption is mapped to the positive, neutral or negative
 * button. A click sets Result, runs the command and disposes the dialog. Create also hooks the
 * cancel and dismiss events, so that a dialog closed by cancelling rather than by a button still
 * runs the negative action, if one was set.
 */
using System;
using System.Windows.Input;
using Android.App;
using Android.Content;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Layout.Dialog;
using Application = Android.App.Application;

namespace DorvaLin.Android.Core.Platform
{
    public sealed class CancelOnDismissDialogBuilder : AlertDialog.Builder
    {
        /// <summary>
        /// Set by the cancel event and stays false when a button closes the dialog, so the dismiss
        /// handler ignores dismissals caused by buttons.
        /// </summary>
        private bool _tappedOutside;
        private DialogActionViewModel _negativeAction;

        public DialogResult Result { get; private set; }

        public CancelOnDismissDialogBuilder(Context context) : base(context)
        {
        }

        public override AlertDialog Create()
        {
            var dialog = base.Create();
            dialog.CancelEvent += OnTappingOutside;
            dialog.DismissEvent += OnDialogOnDismissEvent;
            return dialog;
        }

        private void OnTappingOutside(object sender, EventArgs args)
        {
            _tappedOutside = true;
        }

        /// <summary>
        /// Runs the negative command only when the dismissal followed a cancel and a negative
        /// option exists; with no negative option, Result keeps whatever value it had.
        /// </summary>
        private void OnDialogOnDismissEvent(object sender, EventArgs args)
        {
            if (!_tappedOutside)
            {
                return;
            }

            if (_negativeAction != null)
            {
                Result = DialogResult.Negative;
                ExecuteCommand(_negativeAction.Command, (AlertDialog)sender);
            }
        }

        public void SetOption(DialogActionViewModel dialogActionViewModel)
        {
            // A result other than the three handled cases adds no button.
            switch (dialogActionViewModel.Result)
            {
                case DialogResult.Positive:
                    SetPositiveButton(dialogActionViewModel.Label, WrapCommand(dialogActionViewModel));
                    break;
                case DialogResult.Neutral:
                    SetNeutralButton(dialogActionViewModel.Label, WrapCommand(dialogActionViewModel));
                    break;
                case DialogResult.Negative:
                    _negativeAction = dialogActionViewModel;
                    SetNegativeButton(dialogActionViewModel.Label, WrapCommand(dialogActionViewModel));
                    break;
            }
        }

        private EventHandler<DialogClickEventArgs> WrapCommand(DialogActionViewModel dialogActionViewModel)
        {
            return (sender, e) =>
            {
                Result = dialogActionViewModel.Result;
                ExecuteCommand(dialogActionViewModel.Command, (AlertDialog)sender);
            };
        }

        private static void ExecuteCommand(ICommand command, AlertDialog alert)
        {
            if (IsExecutable(command))
            {
                command.Execute(null);
            }

            // The dialog is disposed whether or not the command could run.
            alert.Dispose();
        }

        private static bool IsExecutable(ICommand command)
        {
            return command != null && command.CanExecute(null);
        }
    }
}
