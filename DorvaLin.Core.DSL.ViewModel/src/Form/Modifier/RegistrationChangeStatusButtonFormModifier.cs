/*
 * Adds a change-status command to the action toolbar of event and appointment registration forms.
 * This happens only in edit mode, only when event registration editing is available, and only when
 * the header is a DefaultHeaderViewModel. The command is appended after the toolbar's existing
 * default actions.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Form.Modifier
{
    [FormModifier]
    public class RegistrationChangeStatusButtonFormModifier : FormModifier
    {
        private const string FORM_ID_EVENT_REGISTRATION = "smartdesign.registration.Record";
        private const string FORM_ID_APPOINTMENT_REGISTRATION = "smartdesign.registration.AppointmentRegistrationRecord";

        private readonly IFeatureSet _featureSet;

        public RegistrationChangeStatusButtonFormModifier(IFeatureSet featureSet)
        {
            _featureSet = featureSet;
        }

        public override void OnAfterFormCreated(IFormViewModel formViewModel)
        {
            // Any failing condition exits; the final pattern match also binds the header used
            // below.
            if (formViewModel.Mode != FormState.Edit ||
                !IsRegistrationForm(formViewModel) ||
                !_featureSet.EventRegistrationEditing.IsAvailable ||
                formViewModel.Header is not DefaultHeaderViewModel header)
            {
                return;
            }

            AddChangeStatusMenuItemToDefaultHeader(header);
        }

        private bool IsRegistrationForm(IFormViewModel formViewModel)
        {
            // The null-conditional chain turns a null form or definition into a null id, which
            // matches neither constant.
            var formId = formViewModel?.Definition?.Id;
            return formId == FORM_ID_EVENT_REGISTRATION || formId == FORM_ID_APPOINTMENT_REGISTRATION;
        }

        private void AddChangeStatusMenuItemToDefaultHeader(DefaultHeaderViewModel header)
        {
            var actionToolbar = header.ActionToolbar;
            if (actionToolbar == null)
            {
                return;
            }

            // A null action list is treated as empty. For example, [A] becomes [A, change status],
            // and null becomes [change status].
            var defaultActions = actionToolbar.DefaultActions ?? Enumerable.Empty<Model.Widget.Property.ActionProperty>();
            actionToolbar.DefaultActions = new List<Model.Widget.Property.ActionProperty>(defaultActions)
            {
                new Model.Widget.Property.CommandProperty("dorvalin.internal.ChangeRegistrationStatus"),
            };
        }
    }
}
