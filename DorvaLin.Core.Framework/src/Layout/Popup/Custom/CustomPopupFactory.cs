/*
 * Holds the window manager and the three view model factories and passes them to the overlay or
 * dialog creator of CustomFormPopup, so callers supply only the form content and the dialog
 * options.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Custom;
using DorvaLin.Core.Framework.Layout.Popup.Button;

namespace DorvaLin.Core.Framework.Layout.Popup.Custom
{
    internal class CustomPopupFactory : ICustomPopupFactory
    {
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IFormViewModelFactory _formViewModelFactory;
        private readonly ICrossControlFactory _crossControlFactory;
        private readonly IWindowManager _windowManager;

        public CustomPopupFactory(
            IPopupViewModelFactory popupViewModelFactory,
            IFormViewModelFactory formViewModelFactory,
            ICrossControlFactory crossControlFactory,
            IWindowManager windowManager)
        {
            _popupViewModelFactory = popupViewModelFactory;
            _formViewModelFactory = formViewModelFactory;
            _crossControlFactory = crossControlFactory;
            _windowManager = windowManager;
        }

        /// <summary>
        /// Overlay popups take only the content; CustomFormPopup.CreateOverlay fixes the title, the
        /// buttons and the flags.
        /// </summary>
        public ICustomPopup CreateOverlayPopup(ICustomFormContent customFormContent)
        {
            return CustomFormPopup.CreateOverlay(_windowManager, _popupViewModelFactory, _formViewModelFactory, _crossControlFactory, customFormContent);
        }

        /// <summary>
        /// With the defaults, AutoWidth, AutoHeight and DismissByTappingOutside are all turned on.
        /// </summary>
        public ICustomPopup CreateDialogPopup(
            ICustomFormContent customFormContent,
            string title,
            IEnumerable<DialogPopupButton> buttons = null,
            bool autoWidth = true,
            bool autoHeight = true,
            bool dismissByTappingOutside = true)
        {
            // A null title becomes an empty string and null buttons become an empty array, because
            // the popup view model factory calls ToList on buttons; for example,
            // CreateDialogPopup(content, null) gives an untitled dialog with no buttons.
            return CustomFormPopup.CreateDialog(_windowManager, _popupViewModelFactory, _formViewModelFactory, _crossControlFactory, customFormContent, title ?? string.Empty, buttons ?? System.Array.Empty<DialogPopupButton>(), autoWidth, autoHeight, dismissByTappingOutside);
        }
    }
}
