/*
 * Gives the appointment group field on appointments an appointment group dropdown that is built
 * from the backend, a main thread dispatcher and a delayed executor factory; attach and detach do
 * nothing.
 */
using VelreRa.Util;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.Accessories.Dropdowns.Modules;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.Extensions.Modules
{
    public class AppointmentGroupFieldWidgetExtension : IFieldWidgetExtension
    {
        public static bool SupportsField(IObjectTypeDefinition objectTypeDefinition, IFieldDefinition fieldDefinition) =>
            objectTypeDefinition.ObjectType.Name == ObjectTypeNames.Appointment &&
            fieldDefinition.FieldName == FieldNames.Appointment.AppointmentGroup;

        public AppointmentGroupFieldWidgetExtension(IBackend backend, IMainThreadDispatcher mainThreadDispatcher, IDelayedExecutorFactory delayedExecutorFactory, FieldWidgetExtensionParameters parameters)
        {
            // Fields without a value editor cannot hold a dropdown, so nothing is set up for them.
            if (!(parameters.FieldViewModel is IFieldWithValueEditorViewModel fieldWithValueEditor)) return;

            fieldWithValueEditor.Dropdown = new EventAppointmentGroupDropdownViewModel(mainThreadDispatcher, delayedExecutorFactory, backend);
        }

        /// <summary>
        /// The dropdown is fixed at construction, so nothing depends on the attached object.
        /// </summary>
        public void OnFieldAttached(ICoreDataObject coreDataObject)
        {
        }

        public void OnFieldDetached()
        {
        }
    }
}
