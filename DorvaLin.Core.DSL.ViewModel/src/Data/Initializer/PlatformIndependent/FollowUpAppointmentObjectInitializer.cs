/*
 * Builds on the appointment defaults for a follow-up appointment. When the parent is an
 * appointment, it copies the parent's non-blank keyword and takes over the parent's direct
 * permissions.
 */
using VelreRa.Util;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent
{
    /// <summary>
    /// Represents a initializer for a data object whose DataDefinition.ObjectType is <see cref="ObjectType.Appointment"/>.
    /// Constructs a follow-up appointment based on a parent appointment.
    /// </summary>
    /// <remarks>This type can be overridden to realize system specific initialization.</remarks>
    public class FollowUpAppointmentObjectInitializer : AppointmentObjectInitializer
    {
        public FollowUpAppointmentObjectInitializer(IDateTimeInfoProvider dateTimeInfoProvider) : base(dateTimeInfoProvider)
        {
        }

        protected override void SetDefaultValuesFor(Framework.Data.ICoreDataObject coreDataObject, Framework.Data.ICoreDataObject parentDataObject)
        {
            base.SetDefaultValuesFor(coreDataObject, parentDataObject);
            // With a null parent, the ?. yields null, which is unequal to Appointment. So a
            // missing parent, or a parent of another type, leaves only the base appointment
            // defaults.
            if (parentDataObject?.ObjectTypeName != ObjectTypeNames.Appointment)
                return;
            InitializeFollowUpAppointment(coreDataObject, parentDataObject);

            InheritPermissions(coreDataObject, parentDataObject);
        }

        private void InitializeFollowUpAppointment(ICoreDataObject coreDataObject, ICoreDataObject parentDataObject)
        {
            // Reads the parent's displayed keyword. Blank or whitespace-only titles are skipped,
            // so the keyword keeps whatever the base step set.
            var appointmentTitle = parentDataObject[FieldNames.Keyword].DisplayValue;
            if (!string.IsNullOrWhiteSpace(appointmentTitle))
                CheckRightAndSetValue(coreDataObject, FieldNames.Keyword, appointmentTitle);
        }

        private void InheritPermissions(ICoreDataObject coreDataObject, ICoreDataObject parentDataObject)
        {
            // The new object's direct permission entries are replaced by the parent's entries, not
            // merged with them.
            coreDataObject.Permissions.Direct.Replace(parentDataObject.Permissions.Direct.Entries);
        }
    }
}
