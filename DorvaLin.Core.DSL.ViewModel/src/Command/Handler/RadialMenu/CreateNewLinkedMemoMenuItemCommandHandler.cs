/*
 * Radial-menu variant that creates a new linked memo document. It routes execution to the memo
 * document command id instead of the base new-linked command. The target type is the object type
 * named by ObjectTypeNames.Document, looked up in the repository each time the property is read.
 * When that type cannot be found, the property returns null, which makes the inherited CanExecute
 * report the command as not executable.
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
    [HandlerForCommand("smartdesign.document.menuitem_new_linked_memo_document")]
    public class CreateNewLinkedMemoMenuItemCommandHandler : CreateNewLinkedMenuItemCommandHandler
    {
        protected override string CommandDefinitionId => "smartdesign.document.new_linked_memo_document";

        /// <summary>
        /// Ignores any TargetObjectType in the command parameters, so this menu item always targets
        /// the document type when it exists.
        /// </summary>
        protected override ObjectType TargetObjectType
        {
            get
            {
                ObjectType documentObjectType;
                if (ObjectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Document, out documentObjectType))
                    return documentObjectType;

                return null;
            }
        }

        public CreateNewLinkedMemoMenuItemCommandHandler(ICommandDefinitionRepository commandDefinitionRepository, ICommandHandlerFactory commandHandlerFactory, IAvailabilitySet availabilitySet, IWindowManager windowManager, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IDataObjectRepository dataObjectRepository)
            : base(commandDefinitionRepository, commandHandlerFactory, availabilitySet, windowManager, objectTypeDefinitionRepository, dataObjectRepository)
        {
        }
    }
}
