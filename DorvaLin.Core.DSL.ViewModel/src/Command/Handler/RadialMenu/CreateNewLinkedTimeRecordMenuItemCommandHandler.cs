/*
 * Radial-menu variant whose target is the object type named by ObjectTypeNames.TimeRecord, looked
 * up in the repository on every read of the property. It keeps the base CommandDefinitionId, so
 * creation is delegated to the default new-linked command with that target type. A missing time
 * record type gives null, and the inherited CanExecute then reports the item as not executable.
 */
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.RadialMenu
{
    [HandlerForCommand("smartdesign.time.menuitem_new_linked_timerecord")]
    public class CreateNewLinkedTimeRecordMenuItemCommandHandler : CreateNewLinkedMenuItemCommandHandler
    {
        protected override ObjectType TargetObjectType
        {
            get
            {
                ObjectType timeRecordObjectType;
                if (ObjectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.TimeRecord, out timeRecordObjectType))
                    return timeRecordObjectType;

                return null;
            }
        }

        public CreateNewLinkedTimeRecordMenuItemCommandHandler(ICommandDefinitionRepository commandDefinitionRepository, ICommandHandlerFactory commandHandlerFactory, IAvailabilitySet availabilitySet, IWindowManager windowManager, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IDataObjectRepository dataObjectRepository)
            : base(commandDefinitionRepository, commandHandlerFactory, availabilitySet, windowManager, objectTypeDefinitionRepository, dataObjectRepository)
        {
        }
    }
}
