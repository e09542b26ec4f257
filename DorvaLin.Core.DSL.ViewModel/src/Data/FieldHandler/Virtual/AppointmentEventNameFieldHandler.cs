/*
 * Works out the name of the event an appointment belongs to, asynchronously. When the appointment
 * is flagged as part of an event, it follows a link field to the event object and reads that
 * object's title. ExtendFieldDefinition sets the field's title. When an event object type is
 * registered, it also adds that link field to the appointment type. The link field and the flag
 * are both declared as dependencies, so their values reach GetValueAsync through dependentFields.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler]
    public class AppointmentEventNameFieldHandler : AsyncComputedFieldHandler<string>
    {
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        

        /// <summary>
        /// Set only by ExtendFieldDefinition, and only when the event object type is found;
        /// otherwise it stays null.
        /// </summary>
        private FieldDefinition _eventNameLinkFieldDefinition;

        /// <summary>
        /// Name of the link field this handler adds to the appointment type. It is also listed in
        /// Dependencies so GetEventNameAsync can read it.
        /// </summary>
        public static FieldName EventLinkFieldName => "XM_EVENTNAME_LINK";

        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Appointment;

        public override FieldName FieldName => FieldNames.Appointment.EventName;

        public override DependentDataReferences Dependencies
            => DependentDataReferences.WithFields(FieldNames.Appointment.IsPartOfEvent, EventLinkFieldName);

        public AppointmentEventNameFieldHandler(IMainThreadDispatcher mainThreadDispatcher, IObjectTypeDefinitionRepository objectTypeDefinitionRepository) 
            : base(mainThreadDispatcher)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
        }

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            fieldDefinition.DisplayName = Strings.FieldTitleAppointmentEventName;

            // Without a registered event type, only the display name is set and no link field is
            // added.
            if (!_objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Event, out var eventObjectType))
            {
                return;
            }

            _eventNameLinkFieldDefinition = new FieldDefinition(EventLinkFieldName, FieldType.Link)
            {
                TargetObjectType = eventObjectType,
                LinkAttribute = "EV_APPOINTMENT"
            };

            objectTypeDefinition.AddField(_eventNameLinkFieldDefinition);
        }

        protected override ValueTask<string> GetValueAsync(IDataObject dataObject, IDependentFields dependentFields)
        {
            // Returns an already completed ValueTask without entering an async method. The cast to
            // string picks the result constructor over the Task-taking one, which a bare null
            // would make ambiguous.
            if (!dependentFields.GetValue<bool>(FieldNames.Appointment.IsPartOfEvent))
            {
                return new ValueTask<string>((string)null);
            }

            return GetEventNameAsync(dependentFields);
        }

        private async ValueTask<string> GetEventNameAsync(IDependentFields dependentFields)
        {
            // Each step of the chain (link value, resolved link, target object) returns null when
            // missing, so any gap yields no name rather than an exception.
            var linkField = dependentFields.GetValue<Framework.Data.ValueType.ILinkValue>(EventLinkFieldName);
            if (linkField == null)
            {
                return null;
            }

            var eventLink = await linkField.GetLinkAsync();
            if (eventLink == null)
            {
                return null;
            }

            var eventDataObject = await eventLink.GetTargetCoreDataObjectAsync();
            // The null-conditional yields null when the link resolves to no object.
            return eventDataObject?[FieldNames.Event.Title].GetValue<string>();
        }
    }
}
