/*
 * Replaces the action toolbar on the two report form definitions when they use a default header.
 * The only default action left is the command that opens the report externally, and the menu is
 * left empty.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Form.Modifier
{
    [FormModifier]
    public class ReportFormModifier : FormModifier
    {
        /// <summary>
        /// Exact, case-sensitive matches against the definition id.
        /// </summary>
        private readonly ISet<string> _reportFormIds = new HashSet<string>
        {
            "smartdesign.report.Report",
            "smartdesign.report.base.Report",
        };
        public override void OnAfterFormCreated(IFormViewModel formViewModel)
        {
            if(_reportFormIds.Contains(formViewModel.Definition.Id) && formViewModel.Header is DefaultHeaderViewModel headerViewModel)
            {
                SetupToolbarItems(headerViewModel);
            }
        }

        private void SetupToolbarItems(DefaultHeaderViewModel headerViewModel)
        {
            var toolbar = headerViewModel.ActionToolbar;
            if (toolbar == null)
            {
                return;
            }

            // Assigns rather than appends, so any default actions configured for the form are
            // discarded.
            toolbar.DefaultActions = new ActionProperty[] { new CommandProperty("dorvalin.internal.open_report_in_external") };
            // An empty array clears the menu actions instead of leaving them null.
            toolbar.MenuActions = new ActionProperty[0];
        }
    }
}
