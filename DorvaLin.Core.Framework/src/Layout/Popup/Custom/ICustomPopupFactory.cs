using System.Collections.Generic;
using DorvaLin.Core.Framework.Form.Custom;
using DorvaLin.Core.Framework.Layout.Popup.Button;

namespace DorvaLin.Core.Framework.Layout.Popup.Custom
{
    /// <summary>
    /// Overlay popups take only the content. Dialog popups add a title and optional buttons, where
    /// null is the default. autoWidth, autoHeight and dismissByTappingOutside all default to true,
    /// so a dialog sizes itself to its content and closes on an outside tap unless the caller
    /// passes false.
    /// </summary>
    public interface ICustomPopupFactory
    {

        /// <summary>
        /// Creates an overlay popup from the given form content.
        /// </summary>
        /// <param name="customFormContent">the form content to display inside the popup.</param>
        ICustomPopup CreateOverlayPopup(ICustomFormContent customFormContent);

        /// <summary>
        /// Creates a dialog popup from the given form content.
        /// </summary>
        /// <param name="customFormContent">the form content to display inside the popup.</param>
        /// <param name="title">the title to display inside the popup.</param>
        /// <param name="autoWidth">A value indicating whether the popup's width should be determined automatically depending on its content.</param>
        /// <param name="autoHeight">A value indicating whether the popup's height should be determined automatically depending on its content.</param>
        /// <param name="dismissByTappingOutside">A value indicating whether the popup should close when the user taps outside it.</param>
        /// <param name="buttons">the buttons to show.</param>
        ICustomPopup CreateDialogPopup(
            ICustomFormContent customFormContent,
            string title,
            IEnumerable<DialogPopupButton> buttons = null,
            bool autoWidth = true,
            bool autoHeight = true,
            bool dismissByTappingOutside = true
        );

    }
}
