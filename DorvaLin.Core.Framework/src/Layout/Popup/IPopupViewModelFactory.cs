/*
 * Builds popup view models from a widget, a form or a page. The defaults differ: widget content
 * starts as a Dialog popup, while form and page content start as an Overlay.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.Framework.Layout.Popup
{
    public interface IPopupViewModelFactory
    {

        /// <summary>
        /// context and backgroundColor may be left null. title and buttons have no default and must
        /// be passed.
        /// </summary>
        PopupViewModel CreateFromWidget(
            WidgetViewModel contentWidget,
            IBaseWidgetDefinition contentWidgetDefinition,
            string title,
            IEnumerable<DialogPopupButton> buttons,
            IContext context = null,
            Color? backgroundColor = null,
            PopupStyle style = PopupStyle.Dialog
        );

        /// <summary>
        /// isKeptForm defaults to false. buttons has no default value here either.
        /// </summary>
        PopupViewModel CreateFromForm(
            IFormViewModel formViewModel,
            string title,
            IEnumerable<DialogPopupButton> buttons,
            PopupStyle style = PopupStyle.Overlay,
            bool isKeptForm = false
        );


        PopupViewModel CreateFromPage(Common.Pages.ICrossPageWithControlContent page, PopupStyle style = PopupStyle.Overlay);

    }
}
