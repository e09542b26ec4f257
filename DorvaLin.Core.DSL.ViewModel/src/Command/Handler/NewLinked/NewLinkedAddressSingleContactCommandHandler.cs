/*
 * Mirrors the company handler for a different pair of command identifiers. The attribute key
 * routes to this handler, NewCommandId returns the second key, and every constructor dependency
 * goes straight to the shared base.
 */
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.NewLinked
{
    /// <summary>
    /// Unlike the company handler, this class is not sealed, so it can be subclassed.
    /// </summary>
    [HandlerForCommand("smartdesign.address.new_linked_contact")]
    public class NewLinkedAddressSingleContactCommandHandler : NewLinkedAddressCommandHandlerBase
    {
        protected override string NewCommandId
        {
            get { return "smartdesign.address.new_contact"; }
        }

        public NewLinkedAddressSingleContactCommandHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IAvailabilitySet availabilitySet, IWindowManager windowManager,
            IDataObjectRepository dataObjectRepository, ICommandHandlerFactory commandHandlerFactory)
            : base(objectTypeDefinitionRepository, availabilitySet, windowManager, dataObjectRepository, commandHandlerFactory)
        {
        }
    }
}
