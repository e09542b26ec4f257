/*
 * Binds two command ids, the linked memo command and its menu-item variant, to one handler whose
 * only own behaviour is the id returned by NewCommandId; the rest comes from
 * NewLinkedDocumentCommandHandlerBase.
 */
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.NewLinked
{
	/// <summary>
	/// Each attribute registers this class, so both ids run identical code.
	/// </summary>
	[HandlerForCommand("smartdesign.document.new_linked_memo_document")]
	[HandlerForCommand("smartdesign.document.menuitem_new_linked_memo_document")]
	public class NewLinkedDocumentMemoCommandHandler : NewLinkedDocumentCommandHandlerBase
    {
        protected override string NewCommandId
        {
            // Names the plain memo command, distinct from either registered linked id.
            get { return "smartdesign.document.new_memo_document"; }
        }

        public NewLinkedDocumentMemoCommandHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IAvailabilitySet availabilitySet, IWindowManager windowManager, IDataObjectRepository dataObjectRepository, ICommandHandlerFactory commandHandlerFactory)
            : base(objectTypeDefinitionRepository, availabilitySet, windowManager, dataObjectRepository, commandHandlerFactory)
        {
                
        }
    }
}
