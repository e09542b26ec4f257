/*
 * Collects a caption, an optional message, an optional cancel callback and a total step count
 * through chained calls, then Build turns them into a ProgressPopup. Only the caption is required,
 * and it is given through the static factory method since the constructor is private. Build
 * creates one progress indicator view model, hands it to the popup view model factory as the
 * popup's widget, and passes that same instance to the ProgressPopup, so later UpdateProgress
 * calls reach the widget being displayed.
 */
using System;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;

namespace DorvaLin.Core.DSL.ViewModel.Layout.Popup
{
    public class ProgressPopupBuilder
    {
        private readonly string _caption;
        private string _message;
        private Action _cancelAction;

        public static ProgressPopupBuilder CreateWithCaption(string caption)
        {
            return new ProgressPopupBuilder(caption);
        }

        /// <summary>
        /// Defaults to 1 when WithTotalProgressCount is never called; any int passed later replaces
        /// it without a check.
        /// </summary>
        private int _totalProgressCount = 1;

        private ProgressPopupBuilder(string caption)
        {
            this._caption = caption;
        }

        public ProgressPopupBuilder MakeCancelable(Action cancelAction)
        {
            this._cancelAction = cancelAction;
            return this;
        }

        public ProgressPopupBuilder WithTotalProgressCount(int totalProgressCount)
        {
            this._totalProgressCount = totalProgressCount;
            return this;
        }

        public ProgressPopupBuilder WithMessage(string message)
        {
            this._message = message;
            return this;
        }

        public ProgressPopup Build(IPopupViewModelFactory popupViewModelFactory, IWindowManager windowManager)
        {
            DialogPopupButton[] popupButtons = this.CreatePopupButtons();

            var progressIndicatorViewModel = new ProgressIndicatorViewModel(this._caption, this._totalProgressCount, this._message);
            PopupViewModel popupViewModel = popupViewModelFactory.CreateFromWidget(progressIndicatorViewModel,
                new BaseWidgetDefinition(), string.Empty, popupButtons);

            // Set after the factory call, so whatever the factory chose for this flag is
            // overridden for every progress popup.
            popupViewModel.DismissByTappingOutside = false;

            return new ProgressPopup(windowManager, popupViewModel, progressIndicatorViewModel);
        }

        /// <summary>
        /// Yields an empty array when MakeCancelable was never called or was given null, otherwise
        /// a single negative-type Cancel button whose command runs the stored action.
        /// </summary>
        private DialogPopupButton[] CreatePopupButtons()
        {
            if (this._cancelAction == null)
            {
                return new DialogPopupButton[0];
            }
            var cancelButton = new DialogPopupCommandButton(Strings.DialogCancel,
                DialogPopupButtonType.Negative, new SimpleCommand(this._cancelAction));

            return new DialogPopupButton[] { cancelButton };
        }
    }
}
