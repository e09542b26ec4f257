/*
 * Hosts a custom form inside a popup and turns the form's dismissal into the popup's modal result.
 * Two factory methods choose overlay or dialog style. The private constructor builds a CustomForm
 * with this popup as its owner, creates the form view model, and wraps it in a PopupViewModel.
 * Each form it creates carries a FormDismissedEvent handler that passes the result to
 * SetModalResult, which completes the task awaited by ShowModalAsync. ReconfigureFormAsync
 * rebuilds the form and swaps it into the existing popup content.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Custom;
using DorvaLin.Core.Framework.Form.Events;
using DorvaLin.Core.Framework.Layout.Popup.Button;

namespace DorvaLin.Core.Framework.Layout.Popup.Custom
{
    internal class CustomFormPopup : CustomPopup, ICustomFormOwner
    {
        /// <summary>
        /// Built once per popup; every CreateForm call, including the ones made during
        /// reconfiguration, goes through it.
        /// </summary>
        private readonly CustomForm _customForm;

        internal static CustomFormPopup CreateOverlay(
            IWindowManager windowManager,
            IPopupViewModelFactory popupViewModelFactory,
            IFormViewModelFactory formViewModelFactory,
            ICrossControlFactory crossControlFactory,
            ICustomFormContent customFormContent)
        {
            // Overlay popups get no title and no buttons, and leave the three optional flags null,
            // so the PopupViewModel keeps its own sizing and dismissal settings.
            return new CustomFormPopup(
                windowManager,
                popupViewModelFactory,
                formViewModelFactory,
                crossControlFactory,
                customFormContent,
                PopupStyle.Overlay,
                string.Empty,
                Array.Empty<DialogPopupButton>());
        }

        internal static CustomFormPopup CreateDialog(
            IWindowManager windowManager,
            IPopupViewModelFactory popupViewModelFactory,
            IFormViewModelFactory formViewModelFactory,
            ICrossControlFactory crossControlFactory,
            ICustomFormContent customFormContent,
            string title,
            IEnumerable<DialogPopupButton> buttons,
            bool autoWidth,
            bool autoHeight,
            bool dismissByTappingOutside)
        {
            return new CustomFormPopup(
                windowManager,
                popupViewModelFactory,
                formViewModelFactory,
                crossControlFactory,
                customFormContent,
                PopupStyle.Dialog,
                title,
                buttons,
                autoWidth,
                autoHeight,
                dismissByTappingOutside);
        }

        private CustomFormPopup(
            IWindowManager windowManager,
            IPopupViewModelFactory popupViewModelFactory,
            IFormViewModelFactory formViewModelFactory,
            ICrossControlFactory crossControlFactory,
            ICustomFormContent customFormContent,
            PopupStyle popupStyle,
            string title,
            IEnumerable<DialogPopupButton> buttons,
            bool? autoWidth = null,
            bool? autoHeight = null,
            bool? dismissByTappingOutside = null)
            : base(windowManager)
        {
            // Must be assigned before CreateForm below, because CreateForm reads it.
            _customForm = new CustomForm(
                formViewModelFactory,
                crossControlFactory,
                this,
                customFormContent);

            var formViewModel = CreateForm();
            PopupViewModel = popupViewModelFactory.CreateFromForm(formViewModel, title, buttons, popupStyle);
            // A null flag means no override, and the value set by the popup view model factory
            // stays; an overlay, for example, leaves DismissByTappingOutside as it was created.
            if (dismissByTappingOutside != null)
            {
                PopupViewModel.DismissByTappingOutside = dismissByTappingOutside.Value;
            }
            if (autoWidth != null)
            {
                PopupViewModel.AutoWidth = autoWidth.Value;
            }
            if (autoHeight != null)
            {
                PopupViewModel.AutoHeight = autoHeight.Value;
            }
        }

        public async Task ReconfigureFormAsync()
        {
            // The new form is built even when the content is not form content; in that case it is
            // dropped and nothing changes.
            var formViewModel = CreateForm();
            if (PopupViewModel?.Content is IFormPopupContent formPopupContent)
            {
                await formPopupContent.ReplaceFormAsync(formViewModel);
            }
        }

        private IFormViewModel CreateForm()
        {
            return _customForm.CreateForm(configurator =>
            {
                //add internal event handler for the popup
                configurator.WithEventHandler<FormDismissedEvent>(eventHandler: dismissedEvent =>
                {
                    // The completion source accepts only the first result, so a later dismissal,
                    // for example from a reconfigured form, does not replace it.
                    SetModalResult(dismissedEvent.Result);

                    return Task.CompletedTask;
                });
            });
        }
    }
}
