/*
 * Form modifier that looks in a non-default form header for the toolbar button bound to
 * "smartdesign.base.cancel" and switches it to caption-only style. Forms with no header or with a
 * DefaultHeaderViewModel, and headers without such a button, are left unchanged.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;

namespace DorvaLin.Core.DSL.ViewModel.Form.Modifier
{
    /// <summary>
    /// Sets the style of the cancel toolbar button to CAPTION (caption only).
    /// </summary>
    [FormModifier]
    public class CancelButtonFormModifier : IFormModifier
    {
        public void OnAfterFormCreated(IFormViewModel formViewModel)
        {

            if (formViewModel.Header == null || formViewModel.Header is DefaultHeaderViewModel)
            {
                return;
            }

            var cancelButtonViewModel = formViewModel.Header.FindWidgetByCondition(this.IsCancelButton) as ToolbarCommandButtonViewModel;
            if (cancelButtonViewModel == null)
            {
                return;
            }

            // The style is changed on the button's existing definition object; no new definition
            // is created.
            cancelButtonViewModel.ButtonDefinition.Style = ButtonStyle.CAPTION;

        }

        /// <summary>
        /// Matches only ToolbarCommandButtonViewModel widgets; any other widget type yields false.
        /// </summary>
        private bool IsCancelButton(IWidgetViewModel widgetViewModel)
        {
            var toolbarCommandButtonViewModel = widgetViewModel as ToolbarCommandButtonViewModel;

            return toolbarCommandButtonViewModel != null &&
                   toolbarCommandButtonViewModel.CommandId == "smartdesign.base.cancel";
        }
    }
}
