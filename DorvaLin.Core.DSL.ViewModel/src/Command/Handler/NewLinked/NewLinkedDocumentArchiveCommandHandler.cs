/*
 * Binds the linked archive-document command id to a handler whose only own behaviour is the id
 * returned by NewCommandId; everything else comes from NewLinkedDocumentCommandHandlerBase.
 */
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.NewLinked
{
    [HandlerForCommand("smartdesign.document.new_linked_archive_document")]
    public class NewLinkedDocumentArchiveCommandHandler : NewLinkedDocumentCommandHandlerBase
    {
        protected override string NewCommandId
        {
            // Names the plain archive command, not the linked id registered above.
            get { return "smartdesign.document.new_archive_document"; }
        }

        /// <summary>
        /// The services pass to the base unchanged and in the same order.
        /// </summary>
        public NewLinkedDocumentArchiveCommandHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IAvailabilitySet availabilitySet, IWindowManager windowManager, IDataObjectRepository dataObjectRepository, ICommandHandlerFactory commandHandlerFactory)
            : base(objectTypeDefinitionRepository, availabilitySet, windowManager, dataObjectRepository, commandHandlerFactory)
        {

        }
    }
}
